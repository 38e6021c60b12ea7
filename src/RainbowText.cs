/*
 * Recolours text letter by letter by inserting a TextMeshPro color tag before every character,
 * cycling through the colors array. The component does this once for its own text at Start, and
 * the static helpers do the same for any string or text component.
 */
using UnityEngine;
using TMPro;

public class RainbowText : MonoBehaviour
{
    TMP_Text t;
    public Color[] colors;

    private void Start()
    {
        Render();
    }

    void Render()
    {
        t = GetComponent<TMP_Text>();
        string txt = t.text;
        string final = "";
        for (int i = 0; i < txt.Length; i++)
        {
            // The index wraps with modulo, so with six colours the seventh character uses
            // colors[0]. An empty array makes the modulo divide by zero and throw.
            final += "<color=" + ColorToHex(colors[i % colors.Length]) + ">";

            final += txt[i];
        }
        t.text = final;


    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, and this fills in six
    /// default colours.
    /// </summary>
    void Reset()
    {
        colors = new Color[6];
        ColorUtility.TryParseHtmlString("#ff7878", out colors[0]);
        ColorUtility.TryParseHtmlString("#68cec1", out colors[1]);
        ColorUtility.TryParseHtmlString("#aef271", out colors[2]);
        ColorUtility.TryParseHtmlString("#8481ff", out colors[3]);
        ColorUtility.TryParseHtmlString("#b56bdc", out colors[4]);
        ColorUtility.TryParseHtmlString("#d9ad58", out colors[5]);
    }

    public static string ColorToHex(Color32 color)
    {
        // The Color argument converts implicitly to Color32, and each channel becomes two
        // uppercase hex digits with alpha dropped. For example, red 255, green 0, blue 128 gives
        // #FF0080.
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
        string final = "";
        for (int i = 0; i < text.Length; i++)
        {
            // Same wrapping rule as Render, so this also needs a non-empty colors array.
            final += "<color=" + ColorToHex(colors[i % colors.Length]) + ">";
            final += text[i];
            
        }
        return final;
    }
}
