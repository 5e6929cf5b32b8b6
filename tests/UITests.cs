/*
 * Tests for two UI samples. The log label mirrors Debug messages with a time stamp and a colour by
 * severity, keeps only the last maxLines lines, and empties from a button. The dropdown sample
 * writes both picked values or an error when nothing is picked.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class UITests
{
    [Fact]
    public void TheLogLabelMirrorsTheLogInColourKeepsTheLastLinesAndClears()
    {
        Scene.Load();
        var label = Scene.Get<TMP_Text>("Log/Label");
        Debug.Log("plain");
        Debug.LogWarning("careful");
        Debug.LogError("broken");
        Scene.Run("frames 1");
        // A trailing newline is trimmed so that splitting yields only message lines. Warnings are
        // wrapped in yellow and errors in red.
        var lines = label.text.TrimEnd('\n').Split('\n');
        Assert.Matches(@"^\[\d\d:\d\d:\d\d\] plain$", lines[0]);
        Assert.Matches(@"^<color=yellow>\[\d\d:\d\d:\d\d\] careful</color>$", lines[1]);
        Assert.Matches(@"^<color=red>\[\d\d:\d\d:\d\d\] broken</color>$", lines[2]);

        // Lowering maxLines to 2 and adding a fourth message leaves only "broken" and "last".
        Scene.Get<UILogger>("Log/Label").maxLines = 2;
        Debug.Log("last");
        Scene.Run("frames 1");
        lines = label.text.TrimEnd('\n').Split('\n');
        Assert.Equal(2, lines.Length);
        Assert.EndsWith("broken</color>", lines[0]);
        Assert.Matches(@"^\[\d\d:\d\d:\d\d\] last$", lines[1]);

        Scene.Run("click Log/ClearButton");
        Assert.Equal("", label.text);
    }

    [Fact]
    public void TheDropdownSampleWritesBothValuesOrAnError()
    {
        Scene.Load();
        Scene.Run("click Dropdowns/Button");
        Assert.Equal("Error: Please make a selection", Scene.Get<TMP_Text>("Dropdowns/Label").text);
        // Options 1 and 2 are picked, and the label shows them as "1 - 2".
        Scene.Run("pick Dropdowns/Dropdown 1", "pick Dropdowns/PlaceholderDropdown 2", "click Dropdowns/Button");
        Assert.Equal("Selected values:\n1 - 2", Scene.Get<TMP_Text>("Dropdowns/Label").text);
    }
}
