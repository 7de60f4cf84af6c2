/*
 * Pins down how WindowInfo finds its window among candidates, moves its rectangle and copies
 * itself. A search by filter must match both caption and module path, ignoring case. On success it
 * takes the candidate's handle and caption. A failed search sets the handle to zero and IsFound to
 * false. A search by handle looks only at hWnd.
 */
using System;
using System.Collections.Generic;
using WindowPlace;
using WindowPlace.Common;
using Xunit;

public class WindowInfoTests
{
    /// <summary>
    /// Shared candidates: handle 1 is the editor window and handle 2 the mail window, so the handle
    /// and caption show which one matched.
    /// </summary>
    private static readonly List<WindowInfo> Windows = new List<WindowInfo>()
    {
        new WindowInfo() { hWnd = (IntPtr)1, Caption = "Report.txt - Editor", ModuleFullFilename = @"C:\Apps\Editor.exe" },
        new WindowInfo() { hWnd = (IntPtr)2, Caption = "Inbox - Mail", ModuleFullFilename = @"C:\Apps\Mail.exe" }
    };

    [Theory]
    [InlineData(StringFilterTypeEnum.Exact, "INBOX - MAIL")]
    [InlineData(StringFilterTypeEnum.StartsWith, "inbox")]
    [InlineData(StringFilterTypeEnum.EndsWith, "- mail")]
    [InlineData(StringFilterTypeEnum.Contains, "BOX")]
    [InlineData(StringFilterTypeEnum.Anything, null)]
    public void FindThisWindowMatchesEachFilterTypeIgnoringCase(StringFilterTypeEnum FilterType, string Filter)
    {
        // The module path is lower case while the candidate's is mixed case, so each row also
        // checks that path comparison ignores case. The Anything row passes a null filter.
        var wi = new WindowInfo() { CaptionFilter = Filter, CaptionFilterType = FilterType, ModuleFullFilename = @"c:\apps\mail.exe" };

        Assert.True(wi.FindThisWindow(Windows));
        Assert.Equal((IntPtr)2, wi.hWnd);
        Assert.Equal("Inbox - Mail", wi.Caption);
        Assert.True(wi.IsFound);
    }

    [Fact]
    public void FailedSearchClearsTheHandleAndTheModulePathMustMatch()
    {
        var wi = new WindowInfo() { CaptionFilter = "Inbox", ModuleFullFilename = @"C:\Apps\Mail.exe" };
        Assert.True(wi.FindThisWindow(Windows));

        // With the editor's path, no candidate fits: the mail window fails on path, and the editor
        // caption has no "Inbox".
        wi.ModuleFullFilename = @"C:\Apps\Editor.exe";

        Assert.False(wi.FindThisWindow(Windows));
        // The handle from the earlier success is cleared, not kept.
        Assert.Equal(IntPtr.Zero, wi.hWnd);
        Assert.False(wi.IsFound);
    }

    [Fact]
    public void FindThisWindowByHandleIgnoresTheFilters()
    {
        var wi = new WindowInfo() { hWnd = (IntPtr)1, CaptionFilter = "Inbox", ModuleFullFilename = @"C:\Apps\Mail.exe" };

        // The true argument makes the search go by handle, so handle 1 is found even though the
        // filter and path describe the mail window.
        Assert.True(wi.FindThisWindow(Windows, true));
        Assert.Equal("Report.txt - Editor", wi.Caption);

        wi.hWnd = (IntPtr)3;
        // No candidate has handle 3.
        Assert.False(wi.FindThisWindow(Windows, true));
        Assert.False(wi.IsFound);
    }

    [Fact]
    public void TopAndLeftMoveTheRectangleAndKeepItsSize()
    {
        var wi = new WindowInfo() { CurrentRectangle = new RECT() { Left = 100, Top = 10, Right = 400, Bottom = 110 } };

        // Moving from (100,10) to (0,50) shifts every edge by (-100,+40), so the 300 by 100 size
        // stays.
        wi.Top = 50;
        wi.Left = 0;

        Assert.Equal(new RECT() { Left = 0, Top = 50, Right = 300, Bottom = 150 }, wi.CurrentRectangle);
    }

    [Fact]
    public void CopyCarriesTheMatchingAndTheRectangleOnly()
    {
        var source = new WindowInfo()
        {
            hWnd = (IntPtr)2,
            Caption = "Inbox - Mail",
            CaptionFilter = "Inbox",
            CaptionFilterType = StringFilterTypeEnum.Contains,
            ModuleFullFilename = @"C:\Apps\Mail.exe",
            CurrentRectangle = new RECT() { Left = 1, Top = 2, Right = 3, Bottom = 4 },
            AllowStartup = true,
            StartupArguments = "/x",
            IgnorePlacementAndSize = true
        };

        WindowInfo copy = WindowInfo.Copy(source);

        Assert.Equal("Inbox", copy.CaptionFilter);
        Assert.Equal(StringFilterTypeEnum.Contains, copy.CaptionFilterType);
        Assert.Equal(@"C:\Apps\Mail.exe", copy.ModuleFullFilename);
        Assert.Equal(source.CurrentRectangle, copy.CurrentRectangle);
        Assert.Equal(string.Empty, copy.Caption);
        Assert.Equal(IntPtr.Zero, copy.hWnd);
        Assert.False(copy.IsFound);
        Assert.False(copy.AllowStartup);
        Assert.Null(copy.StartupArguments);
        Assert.False(copy.IgnorePlacementAndSize);
    }
}
