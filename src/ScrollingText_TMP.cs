/*
 * Types out TextMeshPro text one character at a time with a pop-in effect. BeginWrite sets the
 * text, and FillCharacterData records each character's glyph center, colour, style and sprite
 * index in helpers. BeginWrite then starts AnimateEm. Update advances a fractional cursor by speed
 * characters per unscaled second. AnimateEm waits for the cursor to reach each index and starts
 * Animate, which scales a pooled single-glyph clone from zero to one, clears it, and reveals the
 * real character through maxVisibleCharacters. Complete pushes the cursor past the end, and
 * IsComplete turns true after AnimateEm's final wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;
using TMPro;
using UnityEngine.UI;

public class ScrollingText_TMP : MonoBehaviour
{
    [Serializable]
    public class AnimateHelper
    {
        public char character;
        public Vector2 center;
        public Color color;
        /// <summary>
        /// Holds -1 for an ordinary character; otherwise it is the sprite index, which Animate
        /// writes as a sprite tag.
        /// </summary>
        public int sprite;
        public FontStyles style;

        public AnimateHelper(char c, Vector3 centrePoint, Color col, int spriteIndex = -1, FontStyles fontStyle = FontStyles.Normal)
        {
            character = c;
            center = centrePoint;
            color = col;
            sprite = spriteIndex;
            style = fontStyle;
        }
    }

    public List<AnimateHelper> helpers;

    /// <summary>
    /// Characters per second the cursor advances. Example: at 35, the 70th character starts its pop
    /// about 2 seconds after writing begins.
    /// </summary>
    public float speed = 35;
    /// <summary>
    /// Length of each pop-in scale tween. BeginWrite resets it to 0.35, and Complete shortens it.
    /// </summary>
    public float tweenSpeed = 0.35f;

    public TMP_Text textComponent;
    GameObject singleChar;
    bool animating = false;
    bool forceEnd = false;
    Coroutine animateRoutine;
    /// <summary>
    /// Fractional cursor. Character i starts once this value reaches i.
    /// </summary>
    private float characterWeveAnimatedUpTo = 0;
    public bool doDebug;
    public bool verticalCenter;
    /// <summary>
    /// Clones that are free for reuse. Animate takes one and returns it after its pop.
    /// </summary>
    public List<Transform> unusedCharPool;

    public float timeBegan;

    List<Transform> debugRects;
    public Vector2 offset;
    public const EaseType easeType = EaseType.BackOut;
    public void Complete()
    {
        // Calls within 0.15s of BeginWrite are ignored. Otherwise the cursor jumps past the last
        // index, so AnimateEm starts every remaining character without waiting. forceEnd makes
        // each finishing Animate reveal the whole text.
        if (Time.unscaledTime > timeBegan + 0.15f)
        {
            tweenSpeed = 0.15f;
            forceEnd = true;
            characterWeveAnimatedUpTo = helpers.Count + 1;
        }
    }
    private void OnGUI()
    {
        if (!doDebug)
            return;

        GUILayout.BeginArea(new Rect(300, 300, 100, 200), "");
        if(doDebug)
            GUILayout.Box(textComponent == null ? "": textComponent.maxVisibleCharacters.ToString());

        if (GUILayout.Button("++"))
        {
            textComponent.maxVisibleCharacters += 1;
        }
        GUILayout.Label("animating: " + animating);
        GUILayout.Label(HelpersToText());
        GUILayout.EndArea();
    }
    string HelpersToText()
    {
        string fuckthis = "";
        if (helpers == null)
            return "null";
        for(int i = 0; i < helpers.Count; i ++)
        {
            fuckthis += helpers[i].character;
        }
        return fuckthis;
    }
    public bool IsComplete()
    {
        return !animating;
    }
    public void BeginWrite(string text)
    {
        tweenSpeed = 0.35f;
        timeBegan = Time.unscaledTime;
        DestroyDebugRects();
        // Shows every character while the new text is laid out; AnimateEm hides them again when it
        // starts.
        textComponent.maxVisibleCharacters = 99999;
        characterWeveAnimatedUpTo = 0;
        forceEnd = false;
        if (singleChar == null)
        {
            // Clones this object with its TMP_Text settings, removes this script from the copy,
            // and sizes it 50x50. The copy becomes the single-glyph template and the first pooled
            // clone.
            singleChar = Instantiate(this.gameObject);
            singleChar.transform.SetParent(this.transform, false);
            Destroy(singleChar.GetComponent<ScrollingText_TMP>());
            singleChar.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
            TMP_Text singleCharComponent = singleChar.GetComponent<TMP_Text>();
            singleCharComponent.text = "";
            singleCharComponent.alignment = TextAlignmentOptions.Midline;
        }
        if(unusedCharPool == null)
        {
            unusedCharPool = new List<Transform>();
            unusedCharPool.Add(singleChar.transform);
        }
        textComponent.text = text;

        FillCharacterData();
        if (animateRoutine != null)
        {
            StopCoroutine(animateRoutine);
        }
        // Only the scheduling coroutine is stopped. Animate coroutines that are already running
        // finish on their own.
        animateRoutine = this.StartCoroutine(AnimateEm());
    }
    void FillCharacterData()
    {
        float verticalCenterShift = 0;
        // Clears the vertical shift from a previous text before measuring the new layout.
        textComponent.margin = new Vector4(0, 0, 0, 0);
        textComponent.ForceMeshUpdate();
        TMP_TextInfo textInfo = textComponent.textInfo;
        int characterCount = textInfo.characterCount;        
        TMP_MeshInfo[] cachedMeshInfoVertexData = textInfo.CopyMeshInfoVertexData();

        if (verticalCenter && textInfo.lineCount > 1)
        {
            // Half the distance between the first and last baselines. Example: baselines 20 and
            // -20 give a shift of 20, so the top margin becomes -20 and each recorded center's y
            // rises by 20.
            verticalCenterShift = textInfo.lineInfo[0].baseline - textInfo.lineInfo[textInfo.lineCount - 1].baseline;
            verticalCenterShift *= 0.5f;
            textComponent.margin = new Vector4(0, -verticalCenterShift, 0, 0);
        }

        helpers = new List<AnimateHelper>();
        for (int i = 0; i < characterCount; i++)
        {
            TMP_CharacterInfo charInfo = textInfo.characterInfo[i];
            int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;
            int vertexIndex = textInfo.characterInfo[i].vertexIndex;
            Vector3[] sourceVertices = cachedMeshInfoVertexData[materialIndex].vertices;
            if (doDebug && i == 0)
            {
                Debug.Log("sourceVertices.Length = " + sourceVertices.Length);
            }
            // Corners 0 and 2 are opposite corners of the glyph quad, so their midpoint is the
            // glyph center.
            Vector2 center = (sourceVertices[vertexIndex + 0] + sourceVertices[vertexIndex + 2]) / 2f;
            center.y += verticalCenterShift;
            // A sprite is stored with a space and its sprite index, so Animate draws the sprite
            // tag instead of a character.
            if (textComponent.textInfo.characterInfo[i].elementType == TMP_TextElementType.Sprite)
            {
                helpers.Add(new AnimateHelper(' ', center, textComponent.textInfo.characterInfo[i].color, textComponent.textInfo.characterInfo[i].spriteIndex, textComponent.textInfo.characterInfo[i].style));
            }
            else
            {
                helpers.Add(new AnimateHelper(textComponent.textInfo.characterInfo[i].character, center, textComponent.textInfo.characterInfo[i].color, -1, textComponent.textInfo.characterInfo[i].style));
            }
        }
        if (doDebug)
        {
            DrawPositions(Color.green);
        }
    }
    public void DrawPositions(Color col)
    {
        Vector3[] v = new Vector3[helpers.Count];
        for(int i = 0; i < v.Length; i ++)
        {
            v[i] = helpers[i].center;
        }
        DrawPositions(v, col);
    }
    private void DestroyDebugRects()
    {
        if (debugRects == null)
            return;

        for (int i = 0; i < debugRects.Count; i++)
        {
            Destroy(debugRects[i].gameObject);
        }
        debugRects.Clear();
    }
    public void DrawPositions(Vector3[] pos, Color col, string rename = "")
    {
        if (debugRects == null)
        {
            debugRects = new List<Transform>();
        }
        for (int i = 0; i < pos.Length; i++)
        {
            GameObject copy = Instantiate(singleChar);
            
            if(rename != "")
            {
                copy.name = rename;
            }
            copy.transform.SetParent(singleChar.transform.parent, false);
            // Immediate destruction removes the TMP_Text before the Image is added; Unity allows
            // only one Graphic component per object.
            DestroyImmediate(copy.GetComponent<TMP_Text>());        
            copy.AddComponent<UnityEngine.UI.Image>().color = col;
            copy.transform.localPosition = pos[i];
            copy.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(5, 5);
            copy.transform.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            copy.transform.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            debugRects.Add(copy.transform);
        }
    }

    IEnumerator AnimateEm()
    {
        animating = true;        
        // Hides the real text. Each character reappears when its own pop finishes.
        textComponent.maxVisibleCharacters = 0;
        for (int i = 0; i < helpers.Count; i ++)
        {
            // Waits frame by frame until the cursor reaches i. Example: at speed 35 and 60 fps the
            // cursor gains about 0.58 per frame, so a new character starts roughly every other
            // frame.
            while(i > characterWeveAnimatedUpTo)
            {
                yield return null;
            }
            this.StartCoroutine(Animate(i));
        }
        // Waits 1.6x the tween time, longer than the 1.5x each Animate waits, so the full reveal
        // and the end of animating come after the last pop's own reveal.
        yield return new WaitForSecondsRealtime(tweenSpeed * 1.6f);
        textComponent.maxVisibleCharacters = 99999999;
        animating = false;
    }
    IEnumerator Animate(int index)
    {
        Transform target;
        // When the pool is empty, a new clone is made beside the template, so any number of pops
        // can overlap.
        if(unusedCharPool.Count == 0)
        {
            target = Instantiate(singleChar).transform;
            target.SetParent(singleChar.transform.parent, false);
        }
        else
        {
            target = unusedCharPool[0];
            unusedCharPool.Remove(target);
        }
        target.localPosition = helpers[index].center + offset;

        TMP_Text t = target.GetComponent<TMP_Text>();
        t.text = helpers[index].sprite == -1 ? helpers[index].character.ToString() : "<sprite="+helpers[index].sprite+">";
        t.color = helpers[index].color;
        t.fontStyle = helpers[index].style;
        target.localScale = Vector3.zero;

        target.ZKlocalScaleTo(Vector3.one, tweenSpeed).setIsTimeScaleIndependent().setEaseType(easeType).start();

        // Waits past the tween's end before swapping the clone for the real character.
        yield return new WaitForSecondsRealtime(tweenSpeed * 1.5f);
        t.text = "";
        if (!forceEnd)
        {
            // Reveals every character up to and including this index.
            textComponent.maxVisibleCharacters = index + 1;
        }
        else
        {
            textComponent.maxVisibleCharacters = 999999;
        }
        yield return null;
        // The clone goes back to the pool one frame after its text is cleared.
        unusedCharPool.Add(target);
    }
    void AnimatePoint()
    {
        characterWeveAnimatedUpTo += Time.unscaledDeltaTime * speed;
    }
    private void Update()
    {
        if (!animating) return;
        AnimatePoint();
    }
}
