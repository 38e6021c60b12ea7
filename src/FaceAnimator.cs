/*
 * Drives a character's face from a FaceRoutine. Three looping coroutines step through the mouth,
 * eyebrow and eye frame lists at the routine's frame rate, and each step picks meshes and target
 * poses from faceData. Update eases the eyebrows, mouth and eye scales toward those targets, and
 * blinks by squashing the eye scale groups on y. currentRoutine is the shared state: StartTalking,
 * StartNeutral, PlayEmotion and PlayThisFace swap it, and the running loops read the new lists on
 * their next step. With justBlink set, only the blink runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FaceAnimator : MonoBehaviour
{
    /// <summary>
    /// Eye openness on y, where 1 is open and 0 is shut. Both values start at 0, so the eyes stay
    /// shut until the first blink sets the target to 1.
    /// </summary>
    private float targetBlink = 0;
    private float lerpedBlink = 0;

    public Transform leftEye_scaleGroup;
    public Transform rightEye_scaleGroup;

    public MeshFilter mouthMesh;
    public MeshFilter leftEyebrowMesh;
    public MeshFilter rightEyebrowMesh;
    public MeshFilter leftEyeMesh;
    public MeshFilter rightEyeMesh;

    Vector3 scale;

    public FaceData faceData;
    public Vector3 rightEyeOriginalScale;
    public Vector3 leftEyeOriginalScale;

    public bool characterHasNoEyebrows;

    [Header("These two aren't for normal use, they're for the Creative Department")]
    public bool justBlink;
    public bool testMe;

    /// <summary>
    /// Pass false to keep the current routine. The eyebrow loop is skipped for characters flagged
    /// as having no eyebrows.
    /// </summary>
    void Begin(bool playNeutral = true)
    {
        if (playNeutral)
            StartNeutral();

        StartCoroutine(AnimateMouth());
        if (!characterHasNoEyebrows)
            StartCoroutine(AnimateEyebrows());
        StartCoroutine(AnimateEyes());
        StartCoroutine(BlinkRoutine());
    }

    private void Awake()
    {
        if (!justBlink)
        {
            //First make a level of abstraction... cuz we need to do some weird shit to the mouth mesh
            Transform mouthHolder = new GameObject("mouthHolder").transform;
            // Inserts an empty parent at the mouth's exact world pose. The holder is placed at the
            // mouth's origin, then moved under the mouth's parent keeping its world position, and
            // the mouth is then moved under the holder. The mouth's localPosition, which Update
            // eases, is then measured from this holder.
            mouthHolder.SetParent(mouthMesh.transform, false);
            mouthHolder.SetParent(mouthMesh.transform.parent, true);
            mouthMesh.transform.SetParent(mouthHolder, true);
        }
    }

    private void OnEnable()
    {
        if (!justBlink)
            Begin(true);
        else
            StartCoroutine(BlinkRoutine());
    }

    public void StartTalking(NewScrollingText sc, DialogueGroup.DialogueEmote emote)
    {
        // Coroutines can't start on an inactive object, so the call is ignored.
        if (!gameObject.activeInHierarchy)
            return;

        currentRoutine = faceData.conversationRoutine;

        StartCoroutine(StopTalkingWhenScrollingTextIsFinished(sc, emote));

    }

    public void StartNeutral()
    {
        currentRoutine = faceData.neutralRoutine;
    }

    public void TestThisFace(FaceRoutine fr)
    {
        if (!testMe)
            return;

        PlayThisFace(fr);

    }

    public void PlayThisFace(FaceRoutine fr)
    {

        // This also stops the blink loop. Begin(false) restarts every loop from frame 0 and keeps
        // fr rather than switching to the neutral routine.
        StopAllCoroutines();

        currentRoutine = fr;

        Begin(false);

    }

    public static void GetNPCTalkersForDialogue(NPCName whoIsTalking, UI_NewDialogueBubble forPanel, out FaceAnimator fa, out Transform neckJoint)
    {

        UINPC attempt_1 = null;

        // This is an exact type match. Modal bubbles look up a UINPC, and every other panel type,
        // including subclasses of the modal bubble, looks up an NPCController. Both outputs are
        // null when no character is found.
        if (forPanel.GetType() == typeof(UI_DialogueBubble_WithinModal))
        {
            attempt_1 = UINPC.Gat(whoIsTalking);
            fa = attempt_1 == null ? null : attempt_1.GetComponentInChildren<FaceAnimator>();
            neckJoint = attempt_1 == null ? null : attempt_1.head;
            return;
        }

        NPCController attempt_2 = NPCController.Get(whoIsTalking);

        fa = attempt_2 == null ? null : attempt_2.GetComponentInChildren<FaceAnimator>();
        neckJoint = attempt_2 == null ? null : attempt_2.head;
    }

    public void PlayEmotion(DialogueGroup.DialogueEmote emote)
    {
        // The emote's enum value is used as the index into faceData.emotion, so that array must be
        // ordered and sized to match the enum.
        PlayThisFace(faceData.emotion[(int)emote]);
    }

    IEnumerator StopTalkingWhenScrollingTextIsFinished(NewScrollingText sc, DialogueGroup.DialogueEmote emote)
    {
        float startTime = Time.unscaledTime;

        while(!sc.IsComplete())
        {
            yield return null;
        }

        // Waits until two real seconds after talking began. If the text took longer than that,
        // this adds no extra wait.
        while(Time.unscaledTime < startTime + 2)
        {
            yield return null;
        }

        currentRoutine = faceData.emotion[(int)emote];

    }

    IEnumerator AnimateMouth()
    {
        while (true)
        {
            // With no routine or an empty list, the loop yields one frame and checks again.
            // Without this yield, the endless loop would never return control.
            if (currentRoutine == null || currentRoutine.mouthRoutine.Length == 0)
                yield return null;
            else
            {
                // currentRoutine is reread at each step, so a routine swapped in mid-loop
                // continues from the same index in the new list. A shorter new list simply ends
                // the loop early.
                for (int i = 0; i < currentRoutine.mouthRoutine.Length; i++)
                {
                    ShowMouth((int)currentRoutine.mouthRoutine[i]);
                    yield return new WaitForSecondsRealtime(currentRoutine.frameRate);
                }
            }
        }
    }


    IEnumerator AnimateEyebrows()
    {
        while (true)
        {
            if (currentRoutine == null || currentRoutine.browRoutine.Length == 0)
                yield return null;
            else
            {

                for (int i = 0; i < currentRoutine.browRoutine.Length; i++)
                {
                    ShowEyebrows(currentRoutine.browRoutine[i]);
                    yield return new WaitForSecondsRealtime(currentRoutine.frameRate);
                }
            }
        }
    }

    IEnumerator AnimateEyes()
    {
        while (true)
        {
            if (currentRoutine == null || currentRoutine.eyeRoutine.Length == 0)
                yield return null;
            else
            {
                for (int i = 0; i < currentRoutine.eyeRoutine.Length; i++)
                {
                    ShowEyes((int)currentRoutine.eyeRoutine[i]);
                    yield return new WaitForSecondsRealtime(currentRoutine.frameRate);
                }
            }
        }
    }


    private void Update()
    {
        // Blink eases at 20 × delta, so at 60 fps each frame closes about a third of the remaining
        // gap.
        lerpedBlink = Mathf.Lerp(lerpedBlink, targetBlink, Time.unscaledDeltaTime * 20);

        scale = Vector3.one;
        scale.y = lerpedBlink;
        rightEye_scaleGroup.localScale = scale;
        leftEye_scaleGroup.localScale = scale;

        // Blink-only faces stop here, and the mouth, eyebrow and eye meshes below are left alone.
        if (justBlink)
            return;

        //calculate eyebrow position
        if (!characterHasNoEyebrows)
        {

            if(leftEyebrowMesh)
            {

                leftEyebrowMesh.transform.localPosition = Vector3.Lerp(leftEyebrowMesh.transform.localPosition, targetEyebrowPosition, Time.unscaledDeltaTime * 20);
                leftEyebrowMesh.transform.localRotation = Quaternion.Lerp(leftEyebrowMesh.transform.localRotation, targetEyebrowRotation, Time.unscaledDeltaTime * 20);
 
            }

            if (rightEyebrowMesh)
            {
                
                rightEyebrowMesh.transform.localPosition = Vector3.Lerp(rightEyebrowMesh.transform.localPosition, targetEyebrowPosition, Time.unscaledDeltaTime * 20);
                rightEyebrowMesh.transform.localRotation = Quaternion.Lerp(rightEyebrowMesh.transform.localRotation, targetEyebrowRotation, Time.unscaledDeltaTime * 20);
                
            }

        }

            mouthMesh.transform.localPosition = Vector3.Lerp(mouthMesh.transform.localPosition, targetMouthPosition, Time.unscaledDeltaTime * 20);

        // targetEyeScale is a single factor applied to each eye's original scale: 1.2 on (1,1,1)
        // targets (1.2,1.2,1.2).
        rightEyeMesh.transform.localScale = Vector3.Lerp(rightEyeMesh.transform.localScale, targetEyeScale * rightEyeOriginalScale, Time.unscaledDeltaTime * 20);
        leftEyeMesh.transform.localScale = Vector3.Lerp(leftEyeMesh.transform.localScale, targetEyeScale * leftEyeOriginalScale, Time.unscaledDeltaTime * 20);

    }


    public IEnumerator BlinkRoutine()
    {
        while(true)
        {
            // Runs a blink, then waits 1–3 real seconds. DoubleBlink is used when
            // HelperMonkey.PercentBasedChance(20, 100) is true.
            if (HelperMonkey.PercentBasedChance(20, 100))
                yield return StartCoroutine(DoubleBlink());
            else
                yield return StartCoroutine(Blink());

            yield return new WaitForSecondsRealtime(Random.Range(1f, 3f));
        }
    }

    public IEnumerator Blink()
    {
        targetBlink = 0;
        // The eyes stay shut for 0.1 s, and Update's lerp smooths both the close and the reopen.
        yield return new WaitForSecondsRealtime(.1f);
        targetBlink = 1;

    }


    public IEnumerator DoubleBlink()
    {
        targetBlink = 0;
        yield return new WaitForSecondsRealtime(.1f);
        targetBlink = 1;
        yield return new WaitForSecondsRealtime(.2f);
        targetBlink = 0;
        yield return new WaitForSecondsRealtime(.1f);
        targetBlink = 1;
    }

    Vector3 targetMouthPosition;
    Quaternion targetMouthRotation;
    public void ShowMouth(int mouthIndex)
    {
        // mouthIndex must be a valid index into faceData.mouths, since no range check happens
        // here.
        mouthMesh.sharedMesh = faceData.mouths[mouthIndex].mesh;
        targetMouthPosition = faceData.mouths[mouthIndex].localPosition;
        targetMouthRotation = Quaternion.Euler(faceData.mouths[mouthIndex].localEulerAngles);
    }

    Vector3 targetEyebrowPosition;
    Quaternion targetEyebrowRotation;
    public bool dontReplaceEyebrowMesh;
    public void ShowEyebrows(int index)
    {
        if (characterHasNoEyebrows)
            return;

        // With dontReplaceEyebrowMesh set, the existing eyebrow meshes keep their shape and only
        // move.
        if (!dontReplaceEyebrowMesh)
        {
            leftEyebrowMesh.sharedMesh = faceData.eyebrows[index].mesh;
            rightEyebrowMesh.sharedMesh = faceData.eyebrows[index].mesh;
        }

        // The routine's global offsets are added to the frame's position and composed after its
        // rotation, shifting every brow frame alike. Without a routine, no offset applies.
        targetEyebrowPosition = faceData.eyebrows[index].localPosition + (currentRoutine == null ? Vector3.zero : currentRoutine.globalEyebrowPositionOffset);
        targetEyebrowRotation = Quaternion.Euler(faceData.eyebrows[index].localEulerAngles) * (currentRoutine == null ? Quaternion.identity : Quaternion.Euler(currentRoutine.globalEyebrowRotationOffset));
    }

    public float targetEyeScale = 0;
    public void ShowEyes(int index)
    {
        // Out-of-range indices are ignored, which leaves the previous eyes in place.
        if (HelperMonkey.OutOfRange(index, faceData.eyes.Length))
            return;

        leftEyeMesh.sharedMesh = faceData.eyes[index].mesh;
        rightEyeMesh.sharedMesh = faceData.eyes[index].mesh;

        // For example, a frame scale of 0.8 with an eyeScaleMultiplier of 1.5 gives 1.2.
        targetEyeScale = faceData.eyes[index].localScale * (currentRoutine == null ? 1 : currentRoutine.eyeScaleMultiplier);

    }


    private FaceRoutine currentRoutine;

    public void ForceFace()
    {
        // Applies each track's first frame at once, so it needs a routine whose used tracks hold
        // at least one entry. Meshes swap immediately, while positions and eye scales still ease
        // in over later Updates.
        ShowEyes((int)currentRoutine.eyeRoutine[0]);

        if (!characterHasNoEyebrows)
            ShowEyebrows(currentRoutine.browRoutine[0]);

        ShowMouth((int)currentRoutine.mouthRoutine[0]);

        // Opens the eyes fully, but Update overwrites these scales from lerpedBlink on its next
        // run.
        rightEye_scaleGroup.localScale = Vector3.one;
        leftEye_scaleGroup.localScale = Vector3.one;
    }
}
