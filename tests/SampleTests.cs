/*
 * Types characters into the two TMP input validators one at a time and checks the text they build.
 * It then drives the dropdown sample and the text selector through scene commands and a direct
 * OnPointerEnter call.
 */
using TMPro;
using TMPro.Examples;
using UnityEngine;
using Xunit;

/// <summary>The TextMesh Pro validators, dropdown sample and text selector.</summary>
public class SampleTests : SceneTest
{
    /// <summary>
    /// Text and caret are kept across calls and the returned char is ignored, so the result is only
    /// what the validator wrote into text.
    /// </summary>
    static string Type(TMP_InputValidator validator, string input)
    {
        string text = "";
        int pos = 0;
        foreach (char ch in input) validator.Validate(ref text, ref pos, ch);
        return text;
    }

    [Fact]
    public void ThePhoneValidatorTakesDigitsAndUnderscoreUpToElevenAndInsertsNoUnderscore()
    {
        // Fourteen digits are typed and eleven are kept.
        Assert.Equal("09123456789", Type(scene.phoneValidator, "09123456789012"));
        Assert.Equal("1234", Type(scene.phoneValidator, "12_a34"));
        string text = "12";
        int pos = 1;
        // The underscore is accepted by the return value but not inserted, and a letter gives
        // '\0'; text and caret stay unchanged.
        Assert.Equal('_', scene.phoneValidator.Validate(ref text, ref pos, '_'));
        Assert.Equal('\0', scene.phoneValidator.Validate(ref text, ref pos, 'x'));
        Assert.Equal(("12", 1), (text, pos));
    }

    [Fact]
    public void TheDigitValidatorTakesDigitsOnly()
    {
        Assert.Equal("12", Type(scene.digitValidator, "a1_b2 "));
    }

    [Fact]
    public void TheDropdownSampleShowsBothValuesOrAnErrorWithoutSelection()
    {
        Run("dropdown 1 2");
        Assert.Equal("Selected values:\n1 - 2", scene.dropdownText.text);
        Run("dropdown 1 -1");
        Assert.Equal("Error: Please make a selection", scene.dropdownText.text);
    }

    [Fact]
    public void PointingAtTheTextTurnsItBlueInUguiOr3dText()
    {
        Run("hover");
        Assert.Equal(Color.blue, scene.selector.GetComponent<TMP_Text>().color);

        var label = new GameObject("3D text");
        var text = label.AddComponent<TextMeshPro>();
        label.AddComponent<TMP_TextSelector_A>().OnPointerEnter(null);
        Assert.Equal(Color.blue, text.color);
    }
}
