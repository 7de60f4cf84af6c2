/*
 * Checks PlaceProfile.IsValid on two windows: one matched by caption filter and module path, one
 * whose filter type is Anything and has no filter. Emptying the first filter, or removing the
 * second module path, makes the profile invalid.
 */
using System.Collections.Generic;
using WindowPlace;
using WindowPlace.Common;
using Xunit;

public class PlaceProfileTests
{
    [Fact]
    public void IsValidNeedsAFilterUnlessAnythingAndAModulePath()
    {
        var profile = new PlaceProfile()
        {
            WindowInfos = new List<WindowInfo>()
            {
                new WindowInfo() { CaptionFilter = "Inbox", ModuleFullFilename = @"C:\Apps\Mail.exe" },
                new WindowInfo() { CaptionFilterType = StringFilterTypeEnum.Anything, ModuleFullFilename = @"C:\Apps\Editor.exe" }
            }
        };
        Assert.True(profile.IsValid);

        profile.WindowInfos[0].CaptionFilter = string.Empty;
        Assert.False(profile.IsValid);

        profile.WindowInfos[0].CaptionFilter = "Inbox";
        // The filter is restored first, so only the missing module path can fail the check.
        profile.WindowInfos[1].ModuleFullFilename = null;
        Assert.False(profile.IsValid);
    }
}
