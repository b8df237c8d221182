/*
 * Opens a fixed text file from the current directory in Notepad from the Windows folder, and shows
 * an error box and returns if either file is missing. If starting Notepad throws a Win32Exception,
 * the message is shown and also appended with a timestamp to a log in the temp folder. WriteLog
 * does this by opening the shared stream fields, writing one line, then closing them.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace FolderLauncher
{
    class Program
    {
        //variables
        public static string tempPath = Path.GetTempPath();
        /// <summary>
        /// The file is looked up relative to wherever the program is started from, which need not
        /// be the executable's own folder.
        /// </summary>
        public static string fileFolderPath = Environment.CurrentDirectory;
        public static string fileName = "README.TXT";
        public static string nl = Environment.NewLine;
        /// <summary>
        /// For README.TXT the log file is named README.TXT_ERR.LOG.
        /// </summary>
        public static string ErrLog = tempPath + @"\" + fileName + "_ERR.LOG";
        public static string winDir = Environment.GetEnvironmentVariable("windir");
        public static string shellPath = winDir + @"\Notepad.exe";
        public static string filePath = Path.Combine(fileFolderPath, fileName);
        /// <summary>
        /// Set by OpenFile and released by CloseFile, so it is only usable between those two calls.
        /// </summary>
        public static FileStream fileStream;

        public static StreamWriter streamWriter;


        static void Main(string[] args)
        {
            if (File.Exists(shellPath))
            {
                if (File.Exists(filePath))
                {
                    try
                    {
                        try
                        {
                            Process.Start(shellPath, filePath);
                        }
                        catch (System.ComponentModel.Win32Exception e)
                        {
                            string message = "Error: " + e.Message;
                            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            WriteLog("Error: " + DateTime.Now.ToString("MM/dd/yyyy, h:mm:ss tt") + " " + e.Message);
                        }
                    }
                    catch
                    {
                    
                    } 
                }
                else
                {
                    MessageBox.Show(fileName + " not found!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else
            {
                MessageBox.Show(shellPath + " not found!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }
        

        /// <summary>
        /// Must run before any write, and each call replaces both shared fields with a fresh stream
        /// on the log.
        /// </summary>
        public static void OpenFile()
        {
            // point to my file
            string logFile = ErrLog;
            // check to see if it exits
            if(File.Exists(logFile))
            {
                // open my file to append
                fileStream = new FileStream(logFile, FileMode.Append, FileAccess.Write);
            }else{
                // it does not exist so create it
                fileStream = new FileStream(logFile, FileMode.Create, FileAccess.Write);
            }
            streamWriter = new StreamWriter(fileStream);
        }

        /// <summary>
        /// The log is reopened and closed on every call, so each line reaches disk before the
        /// method returns.
        /// </summary>
        public static void WriteLog(string strComments)
        {
            OpenFile();
            streamWriter.WriteLine(strComments);

            CloseFile();
        }

        public static void CloseFile()
        {
            // Closing the writer first flushes its buffered text into the stream.
            streamWriter.Close();
            fileStream.Close();
        }
    }
}
