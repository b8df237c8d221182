/*
 * Runs the built launcher under mono in a new temporary folder and checks three outcomes: text
 * printed by an editor found through windir, an Error dialog closed with xdotool, and lines
 * written to an error log. NewFolder creates the folder with an optional README.TXT, and Run
 * starts the program there and asserts a clean exit. Each test picks its case by passing Stubs,
 * null or the folder itself as windir.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace FolderLauncher.Tests
{
    // Starts the built FolderLauncher.exe with mono, as a user does, under the display xvfb-run gives.
    public class LauncherTests
    {
        /// <summary>
        /// Climbs four directory levels from the test binary folder; the program and stubs paths
        /// are resolved from there.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        static readonly string Stubs = Path.Combine(Root, "stubs");

        static string NewFolder(string readme)
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            if (readme != null) File.WriteAllText(Path.Combine(dir, "README.TXT"), readme);
            return dir;
        }

        // Runs the program in dir, closes its Error dialog when one is expected, and returns what the editor printed.
        static string Run(string dir, string windir, bool dialog)
        {
            var start = new ProcessStartInfo("mono", Path.Combine(Root, "src/bin/Debug/net48/FolderLauncher.exe"))
            {
                WorkingDirectory = dir,
                RedirectStandardOutput = true
            };
            start.Environment["MONO_IOMAP"] = "all";
            start.Environment["TMPDIR"] = dir;
            // The inherited value is dropped first, so a null windir leaves it unset.
            start.Environment.Remove("windir");
            if (windir != null) start.Environment["windir"] = windir;
            using var proc = Process.Start(start);
            // Output is read in the background so a full pipe cannot block the program while its
            // dialog is open.
            var output = proc.StandardOutput.ReadToEndAsync();
            int closed = 0;
            if (dialog)
            {
                // Waits up to 20 seconds for a window titled exactly Error, then presses Return; a
                // nonzero exit code means it was never found.
                using var close = Process.Start("timeout", "20 xdotool search --sync --name ^Error$ windowfocus key Return");
                close.WaitForExit();
                closed = close.ExitCode;
            }
            bool exited = proc.WaitForExit(20000);
            // The process is killed before the asserts run, so a failed test leaves nothing
            // running.
            if (!exited) proc.Kill(true);
            Assert.Equal(0, closed);
            Assert.True(exited);
            Assert.Equal(0, proc.ExitCode);
            return output.Result;
        }

        [Fact]
        public void OpensReadmeInEditor()
        {
            string dir = NewFolder("launcher readme text");
            Assert.Contains("launcher readme text", Run(dir, Stubs, false));
        }

        [Fact]
        public void MissingReadmeShowsError()
        {
            // Empty output means the editor never ran.
            Assert.Empty(Run(NewFolder(null), Stubs, true));
        }

        [Fact]
        public void MissingEditorShowsError()
        {
            Assert.Empty(Run(NewFolder("text"), null, true));
        }

        [Fact]
        public void EditorThatCannotStartIsLogged()
        {
            string dir = NewFolder("text");
            // This Notepad.exe is found but cannot start; two runs check that each failure adds
            // one log line.
            File.WriteAllText(Path.Combine(dir, "Notepad.exe"), "not a program");
            Run(dir, dir, true);
            Run(dir, dir, true);
            string[] lines = File.ReadAllLines(Path.Combine(dir, "README.TXT_ERR.LOG"));
            Assert.Equal(2, lines.Length);
            Assert.All(lines, line => Assert.Matches(@"^Error: \d\d/\d\d/\d{4}, \d{1,2}:\d\d:\d\d [AP]M Access denied$", line));
        }
    }
}
