/*
 * Reveals TextMeshPro text character by character, scaling each glyph's quad up from its center
 * along an animation curve, with a ticking sound while animating. A coroutine started in Start
 * runs forever. It recaches the original vertex data whenever TMP reports a text change, and every
 * frame rewrites each glyph's scale from the shared time value. Update advances time by unscaled
 * delta. BeginWrite resets time to start a reveal, while End and WriteFinished jump it far ahead
 * so every character shows at full size. Awake must run before the coroutine, since it supplies
 * the curve and component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using TMPro;


public class NewScrollingText : MonoBehaviour
{
    /// <summary>
    /// speed is time units per unscaled second. characterInterval is the delay between characters
    /// in time units. At speed 6 and multiplier 1, each character starts about 0.033 s after the
    /// one before it.
    /// </summary>
    public const float speed = 6f;
    public const float characterInterval = 0.2f;
    // We can animate a vertex attribute by animating the vertex data of the source text object and passing the data to the mesh.

    // Reference to the Text component.
    TMP_Text m_TextComponent;
    /// <summary>
    /// Set from TMP's text-changed event. It tells the coroutine to recopy the source vertex data.
    /// </summary>
    bool hasTextChanged = false;
    public bool reset;
    AnimationCurve curve;
    public float time;
    bool animating = false;
    bool complete = false;

    AudioSource clp;

    public float textSpeedMultiplier = 1f;

    // Used for debugging
    public int debug_i;
    public int debug_characterCount;

    /// <summary>
    /// Measures by assigning the text and forcing a mesh rebuild, so the displayed text is
    /// replaced. Returns the current rect width with the preferred height.
    /// </summary>
    public Vector2 CalculateHeight(string text)
    {
        TMP_Text af = GetComponent<TMP_Text>();
        af.text = text;
        af.ForceMeshUpdate();
        float height = af.GetPreferredValues().y;
        float x = (af.transform as RectTransform).sizeDelta.x;
        return new Vector2(
            x,
            height
        );
    }



    void Awake()
    {
        curve = GraphicsLibrary.Get().textAnimationCurve;
        m_TextComponent = GetComponent<TMP_Text>();
    }

    public void End()
    {
        // A huge time pushes every character's progress past 1, where the clamp holds it at full
        // size.
        time = 1000000000f;
        animating = false;
        complete = true;
    }

    public bool Scrolling()
    {
        return animating;
    }


    public bool IsComplete()
    {
        return complete;
    }

    public void BeginWrite(string text)
    {
        complete = false;
        // Moves the text far off-screen for one frame and then restores it, so the frame where the
        // new text is first generated is not shown in place.
        StartCoroutine(MoveMeOutOfView(m_TextComponent));

        m_TextComponent.text = text;
        time = 0; animating = true;
    }

    public void WriteFinished(string text)
    {
        m_TextComponent.text = text;
        animating = false;
        complete = true;
        time = 100000000f;
    }

    public void DestroyChildren()
    {
        if (transform.childCount == 0) return;

        HelperMonkey.DestroyAnyChildren(transform);

    }

    IEnumerator MoveMeOutOfView(TMP_Text component)
    {
        Vector3 initial = component.transform.localPosition;
        component.transform.localPosition = new Vector3(-1000f, -1000f, -1000f);
        // Waits one frame before restoring the position.
        yield return null;
        component.transform.localPosition = initial;
    }


    void OnEnable()
    {
        // Subscribe to event fired when text object has been regenerated.
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
    }


    void OnDisable()
    {
        // UnSubscribe to event fired when text object has been regenerated.
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
    }


    void Start()
    {
        StartCoroutine(AnimateVertexColors());
    }


    void ON_TEXT_CHANGED(UnityEngine.Object obj)
    {
        // The event fires for every TMP object, so only changes to this component count.
        if (obj == m_TextComponent)
        {
            hasTextChanged = true;
        }
    }
    void OnDestroy()
    {
        if (clp != null)
        {
            clp.Stop();
        }
    }

    void SetSrc(AudioSource set)
    {
        Debug.Log("setting");
        // Passed to PlayAudio as a callback so the static method can store the source it creates
        // in clp.
        clp = set;
    }
    void Update()
    {

        // Plays the tick while animating and stops it otherwise. The source is created only while
        // clp is null.
        PlayAudio(animating, clp, SetSrc, AudioLibrary.Get().ticktick);
        // Uses unscaled time so the reveal continues while the game is paused.
        time += Time.unscaledDeltaTime * speed * this.textSpeedMultiplier;
        // Setting reset stops the animation and rewinds time to zero.
        if (reset)
        {
            animating = false;
            reset = false;
            time = 0;
        }
    }


    /// <summary>
    /// currentAudio is a local copy, so a newly created source is handed back through
    /// setAudioAction. Callers must pass the stored source each time, or a new one is created.
    /// </summary>
    public static void PlayAudio(bool toggle, AudioSource currentAudio, Action<AudioSource> setAudioAction, AudioProperties toPlay)
    {

        if (!toggle)
        {
            if (currentAudio)
            {
                currentAudio.Stop();
            }
            return;
        }
        else
        {

            if (currentAudio == null)
            {
                AudioSource a = AudioManager.I().Play2D_SrcSupplied(
                    AudioManager.I().UnPooled2D(),
                    toPlay,
                    1f,
                    1f
                    );

                setAudioAction.Invoke(a);

                currentAudio = a;
            }
        }

        // Starts playback if the source exists but is not playing.
        if (currentAudio.isPlaying == false)
        {
            currentAudio.Play();
        }

    }

    /// <summary>
    /// Method to animate vertex colors of a TMP Text object.
    /// </summary>
    /// <returns></returns>
    IEnumerator AnimateVertexColors()
    {

        // Need to force the text object to be generated so we have valid data to work with right from the start.
        m_TextComponent.ForceMeshUpdate();
        TMP_TextInfo textInfo = m_TextComponent.textInfo;

        // A snapshot of the unscaled vertices. Scaling always starts from this snapshot, so scales
        // don't compound from frame to frame.
        TMP_MeshInfo[] cachedMeshInfoVertexData = textInfo.CopyMeshInfoVertexData();

        List<float> modifiedCharScale = new List<float>();
        List<int> scaleSortingOrder = new List<int>();

        // Indicate that the text object is changed.
        hasTextChanged = true;

        while (true)
        {
            if (hasTextChanged)
            {
                cachedMeshInfoVertexData = textInfo.CopyMeshInfoVertexData(); // Only need to cache vertex data when text object as been modified.
                hasTextChanged = false;
            }

            // This count includes invisible characters, so their timing slots still delay the ones
            // after them.
            int characterCount = textInfo.characterCount;

            // If No Characters then just yield and wait for some text to be added
            if (characterCount == 0)
            {
                // Yields once. The loop then continues with zero characters and only re-uploads
                // the meshes.
                yield return null;
            }

            modifiedCharScale.Clear();
            scaleSortingOrder.Clear();
            // ANIMATION VERTICES PER CHARACTERS

            for (int i = 0; i < characterCount; i++)
            {


                TMP_CharacterInfo charInfo = textInfo.characterInfo[i];

                // Each character's progress lags the previous one by characterInterval divided by
                // textSpeedMultiplier. Example: at time 1.0, interval 0.2 and multiplier 1,
                // character 0 gets 1.0, character 3 gets 0.4 and character 6 clamps to 0.
                float eased = time - i * characterInterval * (1f / this.textSpeedMultiplier);
                eased = Mathf.Clamp(eased, 0, 1);
                eased = curve.Evaluate(eased);
                // When the last character passes 0.9, the reveal is marked complete. From then on
                // complete forces every character to full scale. This check runs before the
                // visibility skip, so a trailing space still finishes the reveal.
                if (i == characterCount - 1 && eased > 0.9f)
                {
                    End();
                }

                if (complete)
                {
                    eased = 1;
                }

                // Skip characters that are not visible and thus have no geometry to manipulate.
                if (charInfo.isVisible == false || charInfo.isUsingAlternateTypeface || charInfo.elementType != TMP_TextElementType.Character)
                {
                    continue;
                }

                int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;
                int vertexIndex = textInfo.characterInfo[i].vertexIndex;

                Vector3[] sourceVertices = cachedMeshInfoVertexData[materialIndex].vertices;

                // Determine the center point of the character.
                Vector3 charMidBasline = (Vector2)((sourceVertices[vertexIndex] + sourceVertices[vertexIndex + 2]) / 2);

                Vector3[] destinationVertices = textInfo.meshInfo[materialIndex].vertices;


                // Setup the vertices for the scaling
                destinationVertices[vertexIndex + 0] = sourceVertices[vertexIndex + 0] - charMidBasline;
                destinationVertices[vertexIndex + 1] = sourceVertices[vertexIndex + 1] - charMidBasline;
                destinationVertices[vertexIndex + 2] = sourceVertices[vertexIndex + 2] - charMidBasline;
                destinationVertices[vertexIndex + 3] = sourceVertices[vertexIndex + 3] - charMidBasline;

                // Records each visible glyph's scale so the glyphs can be ordered for drawing.
                modifiedCharScale.Add(eased);
                scaleSortingOrder.Add(modifiedCharScale.Count - 1);

                // Compute Matrix
                Matrix4x4 matrix = Matrix4x4.TRS(new Vector3(0, 0, 0), Quaternion.identity, Vector3.one * eased);


                // Final placement
                destinationVertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 0]);
                destinationVertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 1]);
                destinationVertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 2]);
                destinationVertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(destinationVertices[vertexIndex + 3]);

                destinationVertices[vertexIndex + 0] += charMidBasline;
                destinationVertices[vertexIndex + 1] += charMidBasline;
                destinationVertices[vertexIndex + 2] += charMidBasline;
                destinationVertices[vertexIndex + 3] += charMidBasline;


                // UVs and colors are recopied from the cache so they stay matched to the original
                // glyphs.
                Vector2[] sourceUVS = cachedMeshInfoVertexData[materialIndex].uvs0;
                Vector2[] destinationUVS = textInfo.meshInfo[materialIndex].uvs0;
                destinationUVS[vertexIndex + 0] = sourceUVS[vertexIndex + 0];
                destinationUVS[vertexIndex + 1] = sourceUVS[vertexIndex + 1];
                destinationUVS[vertexIndex + 2] = sourceUVS[vertexIndex + 2];
                destinationUVS[vertexIndex + 3] = sourceUVS[vertexIndex + 3];

                Color32[] sourceColors = cachedMeshInfoVertexData[materialIndex].colors32;
                Color32[] destinationColors = textInfo.meshInfo[materialIndex].colors32;
                destinationColors[vertexIndex + 0] = sourceColors[vertexIndex + 0];
                destinationColors[vertexIndex + 1] = sourceColors[vertexIndex + 1];
                destinationColors[vertexIndex + 2] = sourceColors[vertexIndex + 2];
                destinationColors[vertexIndex + 3] = sourceColors[vertexIndex + 3];

            }

            // Upload the changed vertex colors to the Mesh.
            for (int i = 0; i < textInfo.meshInfo.Length; i++)
            {
                //--CHECK FOR VALID MESH TO AVOID ERRORS--
                if (textInfo.meshInfo[i].mesh == null) continue;
                // Orders the glyphs by ascending scale, so smaller ones are drawn first and larger
                // ones on top.
                scaleSortingOrder.Sort((a, b) => modifiedCharScale[a].CompareTo(modifiedCharScale[b]));
                textInfo.meshInfo[i].SortGeometry(scaleSortingOrder);
                textInfo.meshInfo[i].mesh.vertices = textInfo.meshInfo[i].vertices;
                textInfo.meshInfo[i].mesh.uv = textInfo.meshInfo[i].uvs0;
                textInfo.meshInfo[i].mesh.colors32 = textInfo.meshInfo[i].colors32;
                // Pushes the modified mesh for sub-mesh i back to the text component.
                m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
            }

            yield return null;
        }
    }
}
