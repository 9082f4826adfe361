/*
 * Drives EngineManager with the stubs folder first on PATH and the TOUCHPAD variable choosing how
 * the device check behaves. One test toggles the engine on and then off, polling until each change
 * is seen; the other sets TOUCHPAD so CheckAPI fails and records the caption of the box it shows.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TpeStarter;
using Xunit;

public class EngineManagerTests
{
    public EngineManagerTests()
    {
        // As the README's start does: the stand-ins on PATH.
        var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        // Climbs from the test binary's folder until a parent holds a stubs folder; if none does,
        // dir becomes null and the next check throws.
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            dir = dir.Parent;
        var stubs = Path.Combine(dir.FullName, "stubs");
        var path = Environment.GetEnvironmentVariable("PATH");
        // The StartsWith check keeps repeated constructor runs, one per test, from prepending the
        // folder again; ":" is the Unix PATH separator.
        if (!path.StartsWith(stubs))
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + path);
        // Null removes the variable, so a value set by the theory does not reach the next test.
        Environment.SetEnvironmentVariable("TOUCHPAD", null);
    }

    /// <summary>
    /// Polls every 50 ms and fails the test once 10 seconds pass without the condition holding.
    /// </summary>
    static void WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
            Thread.Sleep(50);
        }
    }

    [Fact]
    public void ToggleStartsThenStopsTheEngine()
    {
        int pid = -1;
        // First run: the data folder does not exist yet.
        var data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/JTech";
        if (Directory.Exists(data))
            Directory.Delete(data, true);
        try
        {
            Assert.True(EngineManager.CheckAPI());
            Assert.False(EngineManager.IsEngineActive());

            EngineManager.ToggleEngine();
            WaitFor(EngineManager.IsEngineActive);
            // The PID is kept so finally can kill the process if a later step fails.
            pid = EngineManager.GetEnginePID();
            Assert.False(Process.GetProcessById(pid).HasExited);

            EngineManager.ToggleEngine();
            WaitFor(() => !EngineManager.IsEngineActive());
            Assert.Equal(-1, EngineManager.GetEnginePID());
        }
        finally
        {
            // If starting failed, pid is still -1, and GetProcessById throws; the empty catch
            // swallows that, as it does for a process already gone.
            try { Process.GetProcessById(pid).Kill(); } catch (Exception) { }
        }
    }

    [Theory]
    [InlineData("absent", "Device Not Available")]
    [InlineData("nodriver", "Error")]
    public void CheckApiFailsWithAMessage(string touchpad, string caption)
    {
        Environment.SetEnvironmentVariable("TOUCHPAD", touchpad);
        string shown = null;
        // CheckAPI does not return while its box is open, so the timer records the newest form's
        // caption and closes it to let the call finish.
        using (var timer = new System.Windows.Forms.Timer { Interval = 500 })
        {
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().LastOrDefault();
                // Ticks before the box opens do nothing.
                if (box == null) return;
                shown = box.Text;
                box.Close();
            };
            timer.Start();
            Assert.False(EngineManager.CheckAPI());
        }
        Assert.Equal(caption, shown);
    }
}
