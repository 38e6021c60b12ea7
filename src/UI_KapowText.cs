/*
 * Shows a short animated pop-up message, one character at a time, on this canvas. Callers pass
 * either a screen position or a world position. A world position is converted through the main
 * camera, and the KapowDeets offset is then added. PlayKapow_Custom clones customGroup and lays
 * the message out in a hidden referenceText to read where each character sits. For each character
 * it makes a foreground copy under "chars" and a background copy under "bgs". It then pops these
 * in one after another, slides the whole group, fades it and destroys it. All waits and tweens are
 * set to ignore the game's time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;
using TMPro;
using UnityEngine.UI;

public class UI_KapowText : UI_Panel, IRecordInstance
{
    public GameObject customGroup;
    public static UI_KapowText instance;
    public void RecordInstance() { instance = this; }
    private Camera cam;
    /// <summary>
    /// Camera.main is looked up once and cached. With no main camera the point is the zero vector,
    /// so the pop-up lands at the canvas origin plus any offset.
    /// </summary>
    private Vector3 ScreenPosition(Vector3 worldPosition)
    {
        if (!cam) { cam = Camera.main; }
        if (!cam) { return new Vector3(0, 0, 0); }
        return cam.WorldToScreenPoint(worldPosition);
    }

    public void Go_ScreenPosition(string msg, Kapow k, KapowDeets kd)
    {
        Go_ScreenPosition(k, kd.screenPosOrOffset, msg, kd.color, kd.size, kd.colorbg);
    }
    public void Go_ScreenPosition(Kapow k, Vector2 sp,string msg, Color c, float size,Color c2)
    {
        // These calls only log a warning for the Back eases, and their results are discarded. The
        // coroutine swaps the eases itself for each character.
        DebugEaseType(k.charEase,true);
        DebugEaseType(k.bgEase, true);
        StartCoroutine(PlayKapow_Custom(msg, k, sp, c, size, c2));
    }
    public void Go_WorldPosition(string msg, Vector3 worldPosition, Kapow kapow, KapowDeets kd)
    {
        // Dividing by scaleFactor turns screen pixels into the canvas units that anchoredPosition
        // uses. For example, 800 pixels at scaleFactor 2 becomes 400.
        Vector2 screenPosition = ScreenPosition(worldPosition) / GetComponent<Canvas>().scaleFactor;
        Go_ScreenPosition(kapow,screenPosition+kd.screenPosOrOffset,msg,kd.color,kd.size,kd.colorbg);
    }

    private Vector2[] GetTMPPositions(TMP_Text t, string msg)
    {
        t.text = msg;
        // The mesh is rebuilt now so that textInfo matches the new text in this same frame.
        t.ForceMeshUpdate();

        var textInfo = t.textInfo;

        int characterCount = textInfo.characterCount;

        var characterPositions = new Vector2[characterCount];

        var vertexDataFinal = textInfo.CopyMeshInfoVertexData();

        for (int i = 0; i < characterCount; i++)
        {
            TMP_CharacterInfo charInfo = textInfo.characterInfo[i];
            int meshIndex = textInfo.characterInfo[i].materialReferenceIndex;
            int vertexIndex = textInfo.characterInfo[i].vertexIndex;

            Vector3[] vertices = vertexDataFinal[meshIndex].vertices;
            // Vertices 0 and 2 of a character's quad are opposite corners, so their midpoint is
            // the character's centre in the text's local space. For example, corners (0,0) and
            // (10,20) give (5,10).
            var newPos = (vertices[vertexIndex] + vertices[vertexIndex + 2]) / 2;

            characterPositions[i] = newPos;
        }

        return characterPositions;
    }

    /// <summary>
    /// Each copy clones src with its current size and colour. Child i of parent therefore pairs
    /// with positions[i] and msg[i], and the GetChild(i) lookups in the coroutine rely on this
    /// order.
    /// </summary>
    private void FillChars(Transform parent, Vector2[] positions, string msg, TMP_Text src, Material material)
    {
        for(int i=0;i<positions.Length;i++)
        {
            var iTrans = Instantiate(src.gameObject).GetComponent<TMP_Text>();
            iTrans.fontSharedMaterial = material == null ? null : material;
            iTrans.text = msg[i] + "";
            iTrans.transform.SetParent(parent, true);
            iTrans.transform.localPosition = positions[i];

        }
    }

    private IEnumerator PlayKapow_Custom(string msg, Kapow k, Vector3 screenPosition , Color c, float size,Color c2, string id = "null")
    {
        if (k.delay>0)
        {
            yield return new WaitForSecondsRealtime(k.delay);
        }

        var template = customGroup;

        // The clone goes under the template's parent with worldPositionStays false, so it keeps
        // the template's local layout.
        var instRoot = Instantiate(template);
        instRoot.transform.SetParent(template.transform.parent, false);
        var referenceTxt = instRoot.transform.Find("referenceText").GetComponent<TMP_Text>();
        // Size and the foreground colour are set before layout and before the first fill, so the
        // "chars" copies take colour c. The colour is then switched to c2 before the "bgs" copies
        // are made.
        referenceTxt.fontSize = size;
        referenceTxt.color = c;

        var positions = GetTMPPositions(referenceTxt,msg);

        FillChars(instRoot.transform.Find("chars"), positions, msg, referenceTxt,k.fgMat);
        referenceTxt.color = c2;
        FillChars(instRoot.transform.Find("bgs"), positions, msg, referenceTxt,k.bgMat);
        referenceTxt.gameObject.SetActive(false);
       
        var instRootRect = instRoot.transform as RectTransform;
        // screenPosition is a Vector3; assigning it to anchoredPosition drops z.
        instRootRect.anchoredPosition = screenPosition;
        var instRootCV = instRoot.GetComponent<CanvasGroup>();
        // The slide runs alongside the character pops. With the defaults it moves the group 100
        // units left over 1.09 s.
        instRootRect.ZKanchoredPositionTo(instRootRect.anchoredPosition + k.rootTranslateAmount, k.rootTranslateTime).setIsTimeScaleIndependent().setEaseType(k.rootTranslateEaseType).start();

        // Every copy is shrunk to zero before the group's alpha goes to 1, so no character shows
        // at full size before its own pop.
        for (int i = 0; i < positions.Length; i++)
        {
            var bg = instRoot.transform.Find("bgs").GetChild(i);
            var ch = instRoot.transform.Find("chars").GetChild(i);

            bg.localScale = Vector3.zero;
            ch.localScale = Vector3.zero;
        }

        instRootCV.alpha = 1;

        // Each pass starts one pair of scale tweens and then waits. With the defaults, a
        // 5-character message waits 5 × 0.06 = 0.3 s here, then fadeDelay adds 0.3 s before the
        // fade begins.
        for(int i=0; i<positions.Length;i++)
        {
            // The default charEase is BackInOut, which is replaced here, so by default the
            // characters use BackOut.
            var bgEase = DebugEaseType(k.bgEase);
            var chEase = DebugEaseType(k.charEase);

            var bg = instRoot.transform.Find("bgs").GetChild(i);
            var ch = instRoot.transform.Find("chars").GetChild(i);

            bg.ZKlocalScaleTo(Vector3.one, k.bgScaleTime).setIsTimeScaleIndependent().setEaseType(bgEase).start();
            ch.ZKlocalScaleTo(Vector3.one, k.charScaleTime).setIsTimeScaleIndependent().setEaseType(chEase).start();

            if (k.delayBetweenCharacters>0)
            {
                yield return new WaitForSecondsRealtime(k.delayBetweenCharacters);
            }
        }

        yield return new WaitForSecondsRealtime(k.fadeDelay);

        instRootCV.ZKalphaTo(0, k.fadeTime).setIsTimeScaleIndependent().start();

        // The extra second after fadeTime passes before the group and all its copies are
        // destroyed.
        yield return new WaitForSecondsRealtime(k.fadeTime + 1f);
        Destroy(instRoot);
    }
    /// <summary>
    /// BackIn and BackInOut map to BackOut; every other ease passes through unchanged. The warning
    /// is only logged when warn is true.
    /// </summary>
    private EaseType DebugEaseType(EaseType et, bool warn =false)
    {
        if (et == EaseType.BackInOut || et == EaseType.BackIn)
        {
            if (warn) { Debug.LogWarning("ease type will result in negative values which was causing visual bugs, cannot use these"); }
            return EaseType.BackOut;
        }
        return et;
    }

    [System.Serializable]
    public class KapowDeets
    {
        public Color color;
        public float size;
        public Vector2 screenPosOrOffset;
        public Color colorbg = Color.white;
    }

    [System.Serializable]
    public class Kapow
    {
        public float delay;
        public Material bgMat;//for outline & see thru-ability
        public Material fgMat;//fg for fg stuff in front of mask.
        public float delayBetweenCharacters = 0.06f;
        public float bgScaleTime = 0.3f;
        public float charScaleTime = 0.45f;
        public EaseType bgEase = EaseType.BounceOut;
        public EaseType charEase = EaseType.BackInOut;

        public float fadeTime = 0.5f;
        public float fadeDelay = 0.3f;
        public float rootTranslateTime = 1.09f;

        public EaseType rootTranslateEaseType = EaseType.SineIn;
        public Vector2 rootTranslateAmount = new Vector2(-100,0);
    }
}
