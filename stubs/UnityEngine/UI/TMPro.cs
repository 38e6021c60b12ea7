// Stand-in for TextMesh Pro: text components keep their settings and lay the text out in a plain monospace estimate (textInfo, preferred sizes).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32,
        Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512
    }

    // Low byte: horizontal (1 left, 2 center, 4 right, 8 justified, 16 flush, 32 geometry center);
    // high byte: vertical (1 top, 2 middle, 4 bottom, 8 baseline, 16 midline, 32 capline).
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272, TopGeoAligned = 288,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528, CenterGeoAligned = 544,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040, BottomGeoAligned = 1056,
        BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052, BaselineJustified = 2056, BaselineFlush = 2064, BaselineGeoAligned = 2080,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, MidlineJustified = 4104, MidlineFlush = 4112, MidlineGeoAligned = 4128,
        CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, CaplineJustified = 8200, CaplineFlush = 8208, CaplineGeoAligned = 8224
    }

    public enum TMP_TextElementType { Character, Sprite }

    public class TMP_FontAsset : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public TMP_TextElementType elementType;
        public bool isVisible;
        public bool isUsingAlternateTypeface;
        public int materialReferenceIndex;
        public int vertexIndex;
        public int lineNumber;
        public int spriteIndex;
        public float pointSize;
        public Color32 color;
        public FontStyles style;
        public Vector3 bottomLeft, topLeft, topRight, bottomRight;
        public float baseLine;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float baseline;
        public float ascender;
        public float descender;
        public float width;
    }

    public struct TMP_MeshInfo
    {
        public Mesh mesh;
        public int vertexCount;
        public Vector3[] vertices;
        public Vector2[] uvs0;
        public Color32[] colors32;

        // Reorders the quads: quad i takes the geometry of quad sortingOrder[i]; an order longer than
        // the quads held is ignored, as TextMesh Pro does.
        public void SortGeometry(IList<int> sortingOrder)
        {
            if (sortingOrder.Count * 4 > vertices.Length) return;
            int n = Math.Min(sortingOrder.Count, vertexCount / 4);
            Vector3[] v = (Vector3[])vertices.Clone();
            Vector2[] uv = (Vector2[])uvs0.Clone();
            Color32[] c = (Color32[])colors32.Clone();
            for (int i = 0; i < n; i++)
                for (int k = 0; k < 4; k++)
                {
                    int src = sortingOrder[i] * 4 + k, dst = i * 4 + k;
                    vertices[dst] = v[src]; uvs0[dst] = uv[src]; colors32[dst] = c[src];
                }
        }
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount;
        public int spriteCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];

        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }

        public TMP_MeshInfo[] CopyMeshInfoVertexData()
        {
            TMP_MeshInfo[] copy = new TMP_MeshInfo[meshInfo.Length];
            for (int i = 0; i < meshInfo.Length; i++)
            {
                copy[i] = meshInfo[i];
                copy[i].vertices = (Vector3[])meshInfo[i].vertices.Clone();
                copy[i].uvs0 = (Vector2[])meshInfo[i].uvs0.Clone();
                copy[i].colors32 = (Color32[])meshInfo[i].colors32.Clone();
            }
            return copy;
        }
    }

    // A list of callbacks, each added once, called in the order added.
    public class FastAction<A>
    {
        private readonly List<Action<A>> delegates = new List<Action<A>>();
        public void Add(Action<A> rhs) { if (!delegates.Contains(rhs)) delegates.Add(rhs); }
        public void Remove(Action<A> rhs) { delegates.Remove(rhs); }
        public void Call(A param) { foreach (Action<A> d in delegates.ToArray()) d(param); }
    }

    public static class TMPro_EventManager
    {
        // Raised when a text component regenerates its text (text set, ForceMeshUpdate).
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected Color m_fontColor = Color.white;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected Vector4 m_margin;

        private TMP_TextInfo m_textInfo;
        private bool m_dirty = true;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text == value) return;
                m_text = value ?? "";
                // Setting text regenerates the layout and raises the change event at once, unlike
                // TextMesh Pro, which only marks the component dirty and regenerates on its next
                // rebuild.
                ForceMeshUpdate();
            }
        }
        public override Color color { get { return m_fontColor; } set { m_fontColor = value; m_dirty = true; } }
        public Material fontSharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; m_dirty = true; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; m_dirty = true; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; m_dirty = true; } }
        public bool enableWordWrapping { get { return m_enableWordWrapping; } set { m_enableWordWrapping = value; m_dirty = true; } }
        public bool richText { get { return m_isRichText; } set { m_isRichText = value; m_dirty = true; } }
        /// <summary>
        /// This value is only stored, since the layout here never hides characters past this count,
        /// unlike TextMesh Pro, which marks those characters not visible.
        /// </summary>
        public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { m_maxVisibleCharacters = value; } }
        public virtual Vector4 margin { get { return m_margin; } set { m_margin = value; m_dirty = true; } }

        public TMP_TextInfo textInfo
        {
            get
            {
                // Reading textInfo regenerates the layout whenever a setting changed since the
                // last run, unlike TextMesh Pro, which hands back the info from its last
                // generation as it stands.
                if (m_dirty || m_textInfo == null || m_textInfo.textComponent != this) ForceMeshUpdate();
                return m_textInfo;
            }
        }

        /// <summary>
        /// Both arguments are ignored, and inactive objects are laid out too, unlike TextMesh Pro,
        /// which skips an inactive object unless ignoreActiveState is true.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // A copy made by Instantiate gets its own text info.
            if (m_textInfo == null || m_textInfo.textComponent != this) m_textInfo = new TMP_TextInfo(this);
            m_dirty = false;
            Generate(m_textInfo);
            TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
        }

        /// <summary>
        /// This method is empty in this stub, unlike TextMesh Pro, which pushes the given mesh to
        /// its renderer here.
        /// </summary>
        public virtual void UpdateGeometry(Mesh mesh, int index) { }

        public float renderedWidth { get { return Measure(m_text, WrapWidth()).x; } }
        public float renderedHeight { get { return Measure(m_text, WrapWidth()).y; } }

        public Vector2 GetPreferredValues() { return GetPreferredValues(m_text); }
        public Vector2 GetPreferredValues(string text)
        {
            return new Vector2(Measure(text, 0f).x + m_margin.x + m_margin.z, Measure(text, WrapWidth()).y + m_margin.y + m_margin.w);
        }

        // ---- plain layout: each glyph is half the font size wide, a sprite a full em; lines are 1.2 em apart.

        private struct Element
        {
            public char c;
            public bool sprite;
            public int spriteIndex;
            public Color32 color;
            public FontStyles style;
        }

        private static readonly HashSet<string> Tags = new HashSet<string>
        {
            "b", "i", "u", "s", "color", "size", "alpha", "align", "font", "link", "mark", "voffset", "cspace", "sup", "sub", "style",
            "nobr", "noparse", "lowercase", "uppercase", "smallcaps", "allcaps", "pos", "indent", "line-height", "line-indent",
            "margin", "rotate", "width", "material", "gradient", "page", "space", "mspace", "sprite", "br", "strikethrough", "underline"
        };

        private List<Element> Parse(string s)
        {
            List<Element> list = new List<Element>();
            Stack<Color32> colors = new Stack<Color32>();
            Color32 col = m_fontColor;
            FontStyles style = m_fontStyle;
            s = s ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                if (m_isRichText && s[i] == '<')
                {
                    int end = s.IndexOf('>', i + 1);
                    if (end > i)
                    {
                        string tag = s.Substring(i + 1, end - i - 1).Trim();
                        bool closing = tag.StartsWith("/");
                        string body = closing ? tag.Substring(1) : tag;
                        int cut = body.IndexOfAny(new[] { '=', ' ' });
                        string name = (cut < 0 ? body : body.Substring(0, cut)).ToLowerInvariant();
                        string value = cut < 0 ? "" : body.Substring(cut + 1).Trim().Trim('"');
                        // Of the tags in the set, only color, hex colors, b, i, u, s, br and
                        // sprite have an effect; the others are removed from the text without
                        // changing the layout, unlike TextMesh Pro, which applies them. A tag name
                        // outside the set, such as <foo>, stays as plain characters.
                        if (Tags.Contains(name) || (!closing && name.StartsWith("#")))
                        {
                            if (name.StartsWith("#") || name == "color")
                            {
                                if (closing) { col = colors.Count > 0 ? colors.Pop() : (Color32)m_fontColor; }
                                else { colors.Push(col); Color c; if (ColorUtility.TryParseHtmlString(name.StartsWith("#") ? name : value, out c)) col = c; }
                            }
                            else if (name == "b") style = closing ? style & ~FontStyles.Bold : style | FontStyles.Bold;
                            else if (name == "i") style = closing ? style & ~FontStyles.Italic : style | FontStyles.Italic;
                            else if (name == "u") style = closing ? style & ~FontStyles.Underline : style | FontStyles.Underline;
                            else if (name == "s") style = closing ? style & ~FontStyles.Strikethrough : style | FontStyles.Strikethrough;
                            else if (name == "br" && !closing) list.Add(new Element { c = '\n', color = col, style = style });
                            else if (name == "sprite" && !closing)
                            {
                                int idx = 0;
                                string num = value.StartsWith("index=") ? value.Substring(6).Trim('"') : value;
                                int.TryParse(num, out idx);
                                list.Add(new Element { c = (char)57344, sprite = true, spriteIndex = idx, color = col, style = style });
                            }
                            i = end;
                            continue;
                        }
                    }
                }
                list.Add(new Element { c = s[i], color = col, style = style });
            }
            return list;
        }

        private float Advance(Element e) { return e.sprite ? m_fontSize : m_fontSize * 0.5f + m_characterSpacing * m_fontSize * 0.01f; }
        private float LineHeight { get { return m_fontSize * 1.2f; } }

        private float WrapWidth()
        {
            RectTransform rt = rectTransform;
            return rt == null ? 0f : rt.rect.width - m_margin.x - m_margin.z;
        }

        // Line number of each element; wraps at the last space before the width is passed (width <= 0: no wrapping).
        private int[] BreakLines(List<Element> els, float width, out int lines)
        {
            int[] lineOf = new int[els.Count];
            bool wrap = m_enableWordWrapping && width > 0f;
            int line = 0, lineStart = 0, lastSpace = -1;
            float x = 0f;
            for (int i = 0; i < els.Count; i++)
            {
                Element e = els[i];
                if (e.c == '\n') { lineOf[i] = line++; x = 0f; lineStart = i + 1; lastSpace = -1; continue; }
                float adv = Advance(e);
                bool space = !e.sprite && char.IsWhiteSpace(e.c);
                if (wrap && !space && i > lineStart && x + adv > width)
                {
                    line++;
                    x = 0f;
                    if (lastSpace >= lineStart)
                    {
                        for (int k = lastSpace + 1; k < i; k++) { lineOf[k] = line; x += Advance(els[k]); }
                        lineStart = lastSpace + 1;
                    }
                    else lineStart = i;
                    lastSpace = -1;
                }
                lineOf[i] = line;
                x += adv;
                if (space) lastSpace = i;
            }
            lines = els.Count == 0 ? 0 : line + 1;
            return lineOf;
        }

        private float[] LineWidths(List<Element> els, int[] lineOf, int lines)
        {
            float[] w = new float[lines];
            float[] x = new float[lines];
            for (int i = 0; i < els.Count; i++)
            {
                if (els[i].c == '\n') continue;
                x[lineOf[i]] += Advance(els[i]);
                if (els[i].sprite || !char.IsWhiteSpace(els[i].c)) w[lineOf[i]] = x[lineOf[i]];
            }
            return w;
        }

        private Vector2 Measure(string s, float width)
        {
            List<Element> els = Parse(s);
            int lines;
            int[] lineOf = BreakLines(els, width, out lines);
            float max = 0f;
            foreach (float w in LineWidths(els, lineOf, lines)) max = Mathf.Max(max, w);
            return new Vector2(max, lines * LineHeight);
        }

        private void Generate(TMP_TextInfo info)
        {
            List<Element> els = Parse(m_text);
            int lines;
            int[] lineOf = BreakLines(els, WrapWidth(), out lines);
            float[] widths = LineWidths(els, lineOf, lines);

            RectTransform rt = rectTransform;
            Rect r = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            float left = r.xMin + m_margin.x, right = r.xMax - m_margin.z, top = r.yMax - m_margin.y, bottom = r.yMin + m_margin.w;
            int h = (int)m_textAlignment & 0xFF, v = (int)m_textAlignment >> 8;
            float blockHeight = lines * LineHeight;
            // Only top (1) and bottom (4) are placed at an edge; every other vertical value,
            // including baseline, midline and capline, centers the block, unlike TextMesh Pro,
            // which places those by the font's baseline, midline or cap height.
            float blockTop = v == 1 ? top : v == 4 ? bottom + blockHeight : (top + bottom) * 0.5f + blockHeight * 0.5f;
            // These are fixed at 0.8 and 0.2 of the font size here, unlike TextMesh Pro, which
            // takes them from the font asset.
            float ascender = m_fontSize * 0.8f, descender = -m_fontSize * 0.2f;

            info.characterCount = els.Count;
            info.lineCount = lines;
            info.spriteCount = 0;
            info.characterInfo = new TMP_CharacterInfo[els.Count];
            info.lineInfo = new TMP_LineInfo[lines];
            for (int l = 0; l < lines; l++)
                info.lineInfo[l] = new TMP_LineInfo { baseline = blockTop - l * LineHeight - ascender, ascender = blockTop - l * LineHeight, descender = blockTop - l * LineHeight - ascender + descender, width = widths[l], firstCharacterIndex = -1, lastCharacterIndex = -1 };

            int[] quads = new int[2];
            float[] pen = new float[lines];
            for (int l = 0; l < lines; l++)
                pen[l] = h == 4 ? right - widths[l] : (h == 2 || h == 32) ? (left + right) * 0.5f - widths[l] * 0.5f : left;
            List<Vector3>[] verts = { new List<Vector3>(), new List<Vector3>() };
            List<Color32>[] cols = { new List<Color32>(), new List<Color32>() };
            for (int i = 0; i < els.Count; i++)
            {
                Element e = els[i];
                int l = lineOf[i];
                float adv = e.c == '\n' ? 0f : Advance(e);
                float baseline = info.lineInfo[l].baseline;
                float x = pen[l];
                pen[l] += adv;
                bool visible = e.sprite || !char.IsWhiteSpace(e.c);
                int mat = e.sprite ? 1 : 0;
                TMP_CharacterInfo ci = new TMP_CharacterInfo
                {
                    character = e.c, index = i, elementType = e.sprite ? TMP_TextElementType.Sprite : TMP_TextElementType.Character,
                    isVisible = visible, materialReferenceIndex = mat, vertexIndex = quads[mat] * 4, lineNumber = l,
                    spriteIndex = e.sprite ? e.spriteIndex : -1, pointSize = m_fontSize, color = e.color, style = e.style, baseLine = baseline,
                    bottomLeft = new Vector3(x, baseline + descender, 0f), topLeft = new Vector3(x, baseline + ascender, 0f),
                    topRight = new Vector3(x + adv, baseline + ascender, 0f), bottomRight = new Vector3(x + adv, baseline + descender, 0f)
                };
                if (visible)
                {
                    verts[mat].Add(ci.bottomLeft); verts[mat].Add(ci.topLeft); verts[mat].Add(ci.topRight); verts[mat].Add(ci.bottomRight);
                    for (int k = 0; k < 4; k++) cols[mat].Add(e.color);
                    quads[mat]++;
                    if (e.sprite) info.spriteCount++;
                }
                info.characterInfo[i] = ci;
                TMP_LineInfo li = info.lineInfo[l];
                if (li.firstCharacterIndex < 0) li.firstCharacterIndex = i;
                li.lastCharacterIndex = i;
                li.characterCount++;
                info.lineInfo[l] = li;
            }

            int meshes = quads[1] > 0 ? 2 : 1;
            TMP_MeshInfo[] old = info.meshInfo;
            info.meshInfo = new TMP_MeshInfo[meshes];
            for (int m = 0; m < meshes; m++)
            {
                int n = quads[m] * 4;
                Vector2[] uv = new Vector2[n];
                for (int q = 0; q < quads[m]; q++)
                {
                    uv[q * 4] = new Vector2(0f, 0f); uv[q * 4 + 1] = new Vector2(0f, 1f); uv[q * 4 + 2] = new Vector2(1f, 1f); uv[q * 4 + 3] = new Vector2(1f, 0f);
                }
                info.meshInfo[m] = new TMP_MeshInfo
                {
                    mesh = m < old.Length && old[m].mesh != null ? old[m].mesh : new Mesh(),
                    vertexCount = n, vertices = verts[m].ToArray(), uvs0 = uv, colors32 = cols[m].ToArray()
                };
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_SubMeshUI : MaskableGraphic { }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = "";
        [SerializeField] protected int m_CharacterLimit;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public TMP_Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                string s = value ?? "";
                if (m_CharacterLimit > 0 && s.Length > m_CharacterLimit) s = s.Substring(0, m_CharacterLimit);
                if (s == m_Text) return;
                m_Text = s;
                if (m_TextComponent != null) m_TextComponent.text = s;
                m_OnValueChanged.Invoke(s);
            }
        }
    }
}
