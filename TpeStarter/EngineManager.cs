/*
 * Starts, stops and probes an external touchpad engine by running helper executables and reading
 * the first line of their standard output. CheckAPI and ToggleEngine share one static Process
 * object and rewrite its start info before each run, while GetAppLicenseData builds its own.
 * Whether the engine runs is judged from a lock file under local application data. The engine's
 * process id is read from a sibling file only when that lock seems held.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace TpeStarter
{
    public class EngineManager
    {
        /// <summary>
        /// Shared across calls, so start info set by one method carries into the next; ToggleEngine
        /// sets the redirect flags itself rather than relying on CheckAPI having run.
        /// </summary>
        static Process p = new Process();
        static string engLockFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\JTech\Touch\engsesslock";
        static string engPidFilePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\JTech\Touch\engpid";

        public static bool CheckAPI()
        {
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;

            p.StartInfo.FileName = "SynChk.exe";
            p.StartInfo.Arguments = "";
            p.Start();
            p.WaitForExit();
            // Output is read only after the helper exits, and just its first line must equal
            // "success" exactly; no output gives null and fails the check.
            if (p.StandardOutput.ReadLine() != "success")
            {
                MessageBox.Show("Synaptics TouchPad API not available. Please download the latest drivers from your manufacturer site or Synaptics' website", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Runs only after the API check passes, so true needs both helpers to print "success".
            p.StartInfo.FileName = "QuaremexSynTp.exe";
            p.StartInfo.Arguments = "qds";
            p.Start();
            p.WaitForExit();

            if(p.StandardOutput.ReadLine() != "success")
            {
                MessageBox.Show("Cannot detect a Synaptics TouchPad device.", "Device Not Available", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        public static bool IsEngineActive()
        {
            try
            {
                // Opening the lock file for writing fails while the engine holds it, so a failure
                // here is read as the engine running; any other failure to open is read the same
                // way. The folder is made first, as on first run it does not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(engLockFilePath));
                StreamWriter stream = new StreamWriter(engLockFilePath);
                stream.Close();
                return false;
            }
            catch
            {
                return true;
            }
        }

        public static int GetEnginePID()
        {
            if (IsEngineActive())
                return int.Parse(File.ReadAllText(engPidFilePath));
            else
                return -1;
        }

        public static string GetAppLicenseData(string param)
        {
            Process p = new Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;

            p.StartInfo.FileName = "QuaremexSynTp.exe";
            p.StartInfo.Arguments = param;
            p.Start();

            // There is no wait for exit; the first line is returned (null if none), and the rest
            // is read to the end of the stream so the call returns only once the helper closes its
            // output.
            string ret = p.StandardOutput.ReadLine();
            p.StandardOutput.ReadToEnd();
            return ret;
        }

        public static void ToggleEngine()
        {
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;

            int engPid = GetEnginePID();

            // A pid of 0 or more means the engine seemed active, so it is stopped; -1 means
            // inactive, so it is started.
            if(engPid >= 0)
            {
                try
                {
                    Process.GetProcessById(engPid).Kill();
                }
                catch (Exception) // If we can't access the process to kill it (elevated run as), then don't kill it
                { }
            }
            else
            {
                // Launched without waiting, leaving the engine running on its own.
                p.StartInfo.FileName = "QuaremexSynTp.exe";
                p.StartInfo.Arguments = "";
                p.Start();
            }
        }
    }
}
