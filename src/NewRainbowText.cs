/*
 * Rewrites a TextMeshPro text so each character carries its own color tag, size tag or both,
 * cycling through the colors and sizes arrays. Setting refresh strips the existing rich text and
 * re-renders once. The static helpers build the color-only version for any text component. Reset
 * fills a six-color default palette when the component is reset in the editor.
 */
using UnityEngine;
using TMPro;

public class NewRainbowText : MonoBehaviour
{
    public Color[] colors;
    public float[] sizes;
    public TextMode textMode;
    public enum TextMode
    {
        colors,
        sizes,
        colorsAndSizes
    }
    /// <summary>
    /// Cleared after one refresh, so it acts like a one-shot button.
    /// </summary>
    public bool refresh = false;

    void Refresh()
    {
        string text = GetComponent<TMP_Text>().text;
        text = HelperMonkey.DiscardRichText(text);
        // Refresh passes an empty specialBehaviour, so no underline is added.
        Render(text, "");
    }

    void Update()
    {
        if (refresh)
        {
            Refresh();
            refresh = false;
        }
    }

    public void Render(string str, string specialBehaviour)
    {
        string str_future = "";
        // Tags are opened per character and never closed. Each new tag overrides the previous one
        // from that character on.
        for (int x = 0; x < str.Length; x++)
        {
            string beginningOfTextTag = "";

            switch (textMode)
            {
                case TextMode.colorsAndSizes:
                    // Character x uses index x modulo the array length. With 6 colors, character 7
                    // gets colors[1]. An empty array makes the modulo throw.
                    beginningOfTextTag += "<color=[col]><size=[size]%>"
                    .Replace("[col]", ColorToHex(colors[x % colors.Length]))
                    .Replace("[size]", sizes[x % sizes.Length].ToString());
                    break;
                case TextMode.colors:
                    beginningOfTextTag += "<color=[col]>"
                    .Replace("[col]", ColorToHex(colors[x % colors.Length]));
                    break;


                case TextMode.sizes:
                    beginningOfTextTag += "<size=[size]%>"
                    .Replace("[size]", sizes[x % sizes.Length].ToString());
                    break;
            }

            // Final assembly of tag

            beginningOfTextTag += str[x];


            // End text tags if necessary

            if (specialBehaviour == "millew0")
            {
                // With "millew0", characters 5 through 10 are underlined: the tag opens before
                // character 5 and closes after character 10.
                if (x == 5)
                {
                    beginningOfTextTag = "<u>" + beginningOfTextTag;
                }

                if (x == 10)
                {
                    beginningOfTextTag += "</u>";
                }
            }

            str_future += beginningOfTextTag;
        }

        // Replaces the component's text with the tagged string.
        GetComponent<TMP_Text>().text = str_future;
    }


    void Reset()
    {
        colors = new Color[6];
        // TryParseHtmlString writes each parsed color straight into its array slot.
        ColorUtility.TryParseHtmlString("#ff7878", out colors[0]);
        ColorUtility.TryParseHtmlString("#68cec1", out colors[1]);
        ColorUtility.TryParseHtmlString("#aef271", out colors[2]);
        ColorUtility.TryParseHtmlString("#8481ff", out colors[3]);
        ColorUtility.TryParseHtmlString("#b56bdc", out colors[4]);
        ColorUtility.TryParseHtmlString("#d9ad58", out colors[5]);
    }

    public static string ColorToHex(Color32 color)
    {
        // X2 pads each channel to two uppercase hex digits and drops alpha. Example: (255,120,120)
        // becomes "#FF7878".
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return "#" + hex;
    }

    public static void RenderRainbowText(Color[] colors, TMP_Text textComponent)
    {
        RenderRainbowText(colors, textComponent.text, textComponent);
    }

    public static void RenderRainbowText(Color[] colors, string text, TMP_Text textComponent)
    {
        textComponent.text = GetRainbowText(colors, text);
    }

    public static string GetRainbowText(Color[] colors, string text)
    {
        string textToReconstitute = "";
        for (int x = 0; x < text.Length; x++)
        {
            // Same cycling as Render, but with color tags only and no size tags.
            textToReconstitute += "<color=" + ColorToHex(colors[x % colors.Length]) + ">";
            textToReconstitute += text[x];
        }
        return textToReconstitute;
    }
}
