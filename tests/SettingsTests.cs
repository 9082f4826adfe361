using System.Collections.Generic;
using Microsoft.Win32;
using TpeConfig.Model;
using Xunit;

// The tests share the registry, windows and the environment, so none run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SettingsTests
{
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
        Assert.Equal(0x601, loaded.SettingsFlag);
        Assert.Equal(new[] { 1.5m, 2.25m, 3m }, new[] { loaded.TaskSwitcherSpeed, loaded.VerticalScrollSpeed, loaded.HorizontalScrollSpeed });
        Assert.Equal(3, loaded.WhiteListProcessCount);
        Assert.Equal(saved.WhiteListProcess, loaded.WhiteListProcess);
    }

    [Fact]
    public void ClearingASwitchDropsUndefinedBits()
    {
        var settings = new EngineSettings { SettingsFlag = 0x1003, VerticalScroll = false };
        Assert.Equal(0x002, settings.SettingsFlag);
    }
}
