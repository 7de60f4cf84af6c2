using WindowPlace.Common;
using Xunit;

public class HelperTests
{
    [Fact]
    public void HotKeyMessageForModifierPlusThreeSelectsProfileThree()
    {
        // WM_HOTKEY's lParam: the virtual key in the high word, the modifiers in the low word.
        int lParam = (0x33 << 16) | 0x2 | 0x1;

        Assert.Equal(3, Helper.NumericKeyToInteger(Helper.HiWord(lParam)));
    }
}
