/*
 * Round-trips settings through an XML file in the temp folder. It checks that profiles, their
 * windows, the modifiers, the wait time and the version come back. It also checks the defaults for
 * a missing file and the change event for modifiers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WindowPlace;
using WindowPlace.Common;
using Xunit;

public class WindowPlaceSettingsTests
{
    [Fact]
    public void SavedSettingsLoadBackWithProfilesWindowsAndHotkeys()
    {
        var window = new WindowInfo()
        {
            CaptionFilter = "Notes",
            CaptionFilterType = StringFilterTypeEnum.EndsWith,
            ModuleFullFilename = @"C:\Tools\notes.exe",
            CurrentRectangle = new RECT() { Left = 10, Top = 20, Right = 310, Bottom = 220 },
            AllowStartup = true,
            StartupArguments = "/new",
            IgnorePlacementAndSize = true
        };
        // Only PlusShift is set, so PlusControl and PlusAlt loading back as false shows that Load
        // takes the file's values, not the first-start defaults.
        var settings = new WindowPlaceSettings()
        {
            PlaceProfiles = new List<PlaceProfile>()
            {
                new PlaceProfile() { Label = "Work", Index = 0, WindowInfos = new List<WindowInfo>() { window } },
                new PlaceProfile() { Label = "Home", Index = 1 }
            },
            PlusShift = true,
            StartupWaitTime = 1234,
            Version = new Version(1, 2, 3, 4)
        };
        // A GUID name keeps separate runs from sharing a file.
        string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        try
        {
            WindowPlaceSettings.Save(settings, fileName);
            WindowPlaceSettings loaded = WindowPlaceSettings.Load(fileName);

            Assert.Equal(new[] { "Work", "Home" }, loaded.PlaceProfiles.ConvertAll(a => a.Label));
            Assert.Equal(1, loaded.PlaceProfiles[1].Index);
            WindowInfo wi = Assert.Single(loaded.PlaceProfiles[0].WindowInfos);
            Assert.Equal("Notes", wi.CaptionFilter);
            Assert.Equal(StringFilterTypeEnum.EndsWith, wi.CaptionFilterType);
            Assert.Equal(@"C:\Tools\notes.exe", wi.ModuleFullFilename);
            Assert.Equal(window.CurrentRectangle, wi.CurrentRectangle);
            Assert.True(wi.AllowStartup);
            Assert.Equal("/new", wi.StartupArguments);
            Assert.True(wi.IgnorePlacementAndSize);
            Assert.True(loaded.PlusShift);
            Assert.False(loaded.PlusControl);
            Assert.False(loaded.PlusAlt);
            Assert.Equal(1234, loaded.StartupWaitTime);
            Assert.Equal(new Version(1, 2, 3, 4), loaded.Version);
        }
        finally
        {
            // Runs even when an assertion fails, so no file is left behind.
            File.Delete(fileName);
        }
    }

    [Fact]
    public void MissingFileLoadsEmptySettingsWithControlAndAlt()
    {
        // A fresh GUID name gives a path with no file, which sends Load down its first-start
        // branch.
        WindowPlaceSettings settings = WindowPlaceSettings.Load(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));

        Assert.Empty(settings.PlaceProfiles);
        Assert.False(settings.PlusShift);
        Assert.True(settings.PlusControl);
        Assert.True(settings.PlusAlt);
    }

    [Fact]
    public void ChangingAModifierRaisesHotKeyCombinationChanged()
    {
        var settings = new WindowPlaceSettings();
        int raised = 0;
        // Each modifier setter raises the event once, so the three sets below give 3.
        settings.HotKeyCombinationChanged += (sender, e) => raised += 1;

        settings.PlusShift = true;
        settings.PlusControl = true;
        settings.PlusAlt = true;

        Assert.Equal(3, raised);
    }
}
