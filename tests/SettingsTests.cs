/*
 * Checks that EngineSettings survives a save and load through the registry, how its switch
 * properties edit the SettingsFlag word, and that FrmMain shows saved values and saves edits made
 * in its property grid and name box. Tests that save first clear the key so earlier runs cannot
 * affect them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using TpeConfig;
using TpeConfig.Model;
using Xunit;

// The tests share the registry, windows and the environment, so none run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SettingsTests
{
    /// <summary>
    /// Passing false makes a missing key no error, so the first run can clear too; CommonTests
    /// reuses this.
    /// </summary>
    internal static void ClearKey()
    {
        Registry.CurrentUser.DeleteSubKeyTree(EngineSettings.JTC_HKEY_PATH, false);
    }

    [Fact]
    public void SavedSettingsLoadBack()
    {
        ClearKey();
        var saved = new EngineSettings { VerticalScroll = true, NaturalScroll = true, TouchScrollAll = true,
            TaskSwitcherSpeed = 1.5m, VerticalScrollSpeed = 2.25m, HorizontalScrollSpeed = 3m,
            WhiteListProcess = new List<string> { "a.exe", "bb.exe", "ccc.exe" } };
        EngineSettings.SaveSettings(saved);

        var loaded = EngineSettings.LoadSettings();
        // The three switches set before saving come back as the one flag word 0x601.
        Assert.Equal(0x601, loaded.SettingsFlag);
        Assert.Equal(new[] { 1.5m, 2.25m, 3m }, new[] { loaded.TaskSwitcherSpeed, loaded.VerticalScrollSpeed, loaded.HorizontalScrollSpeed });
        Assert.Equal(3, loaded.WhiteListProcessCount);
        Assert.Equal(saved.WhiteListProcess, loaded.WhiteListProcess);
    }

    [Fact]
    public void ClearingASwitchDropsUndefinedBits()
    {
        // Clearing VerticalScroll on 0x1003 removes 0x001 and the undefined 0x1000 alike, leaving
        // 0x002.
        var settings = new EngineSettings { SettingsFlag = 0x1003, VerticalScroll = false };
        Assert.Equal(0x002, settings.SettingsFlag);
    }

    [Fact]
    public void MainWindowShowsAndSavesSettings()
    {
        ClearKey();
        EngineSettings.SaveSettings(new EngineSettings { OmniScroll = true, VerticalScrollSpeed = 4m,
            WhiteListProcess = new List<string> { "a.exe" } });

        using (var form = new FrmMain())
        {
            form.Show();
            // The grid holds the settings object itself, so changes made through shown are what
            // the button saves.
            var shown = (EngineSettings)form.Controls.OfType<PropertyGrid>().Single().SelectedObject;
            Assert.True(shown.OmniScroll);
            Assert.Equal(4m, shown.VerticalScrollSpeed);
            var names = form.Controls.OfType<TextBox>().Single();
            Assert.Equal(new[] { "a.exe" }, names.Lines);

            shown.TwoFingerTap = true;
            // The blank middle line does not reach the saved list, as the final assertion shows.
            names.Lines = new[] { "b.exe", "", "c.exe" };
            // The lone button saves; the form is disposed before the values are loaded back.
            form.Controls.OfType<Button>().Single().PerformClick();
        }

        var loaded = EngineSettings.LoadSettings();
        Assert.True(loaded.OmniScroll && loaded.TwoFingerTap);
        Assert.Equal(new[] { "b.exe", "c.exe" }, loaded.WhiteListProcess);
    }
}
