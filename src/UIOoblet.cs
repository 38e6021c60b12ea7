/*
 * Shows an ooblet model in UI space as long as some caller keeps calling BeDrawn every frame.
 * BeDrawn records the frame and the hook. Update hides the model once a frame passes with no call;
 * otherwise it drives the animator's cycleOffset from the music tempo and copies the hook's pose.
 * Freezing swaps every child mesh to a grey material and back. The override methods replace named
 * states through one AnimatorOverrideController per animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIOoblet : MonoBehaviour
{
    public GameObject uiOoblet;
    OobletStats ooblet;
    int lastCall;

    /// <summary>
    /// Scales the dance cycle speed. It is set from the animation group when a dance idle is
    /// applied and is 1 otherwise.
    /// </summary>
    float danceSyncHelperMultiplier = 1;

    public void Init(GameObject go, OobletStats oob)
    {
        uiOoblet = go;
        ooblet = oob;

        OverrideIdle(OobletLibrary.Get().standardIdles[1], 1);
    }

    Transform hookTo;
    public bool frozen;
    public Material frozenMat;

    void Update()
    {
        // There is one frame of grace: after BeDrawn at frame 10, Update still shows the model at
        // frame 11 but hides it at frame 12.
        if (Time.frameCount > lastCall + 1)
        {
            BeHidden();
            return;
        }

        //Animator sync
        if (a != null)
        {
            // Unscaled time keeps the phase moving when the time scale is zero. At 120 BPM with
            // multiplier 1, time 3.25 gives 0.25; at 240 BPM the cycle repeats twice a second.
            a.SetFloat("cycleOffset", (Time.unscaledTime * (MusicManager.I().currentBPM / 120f)) * danceSyncHelperMultiplier % 1);
        }

        BeShown();
    }

    Animator a;
    Animator GetAnimator()
    {
        if (a == null)
            a = GetComponentInChildren<Animator>();

        return a;
    }

    public void RenderOnUILayer()
    {
        foreach (Renderer r in uiOoblet.GetComponentsInChildren<Renderer>())
        {
            // Layer 5 is Unity's built-in UI layer.
            r.gameObject.layer = 5;
        }
    }

    public void TryFreeze(bool b, Material mat = null)
    {
        // A null material means the default grey when freezing and no material when unfreezing.
        if (mat == null)
        {
            if (!b)
            {
                Freeze(b, null);
                return;
            }

            Freeze(b, GraphicsLibrary.Get().greyedOutOobletMatA);
        }
        else
        {
            Freeze(b, mat);
        }
    }

    void Freeze(bool b, Material mat)
    {
        // Repeated calls with the same state and material leave the animator and renderers
        // untouched.
        if (frozen == b && frozenMat == mat)
        {
            return;
        }

        frozenMat = mat;
        frozen = b;

        GetAnimator().SetBool("frozen", frozen);

        if (b)
        {
            DrawAsGrey();
        }
        else
        {
            DrawAsNormal();
        }
    }

    Material[] originalMats;
    void DrawAsGrey()
    {
        MeshRenderer[] f = GetComponentsInChildren<MeshRenderer>(true);
        // The originals are captured only on the first grey pass and matched by index.
        // DrawAsNormal therefore needs the same child renderers in the same order.
        if (originalMats == null)
        {
            originalMats = new Material[f.Length];

            for (int i = 0; i < originalMats.Length; i++)
            {
                originalMats[i] = f[i].sharedMaterial;
            }
        }

        for (int i = 0; i < f.Length; i++)
        {
            f[i].sharedMaterial = frozenMat;
        }
    }

    void DrawAsNormal()
    {
        if (originalMats == null)
            return;

        MeshRenderer[] f = GetComponentsInChildren<MeshRenderer>(true);
        for (int i = 0; i < f.Length; i++)
        {
            f[i].sharedMaterial = originalMats[i];
        }
    }

    public void ParticleEffect(GameObject effect)
    {
        GameObject j = Instantiate(effect, uiOoblet.transform.position, uiOoblet.transform.rotation);
        var children = j.GetComponentsInChildren<Transform>();
        // The root and all its children move to the UI layer so the effect draws together with the
        // UI ooblet.
        j.layer = 5;
        for (int i = 0; i < children.Length; i++)
        {
            children[i].gameObject.layer = 5;
        }
    }

    AnimatorOverrideController overrideController;

    public void PlayAnimation(AnimationClip[] clips)
    {
        int rigIndex = ooblet.GetRigIndex();

        string[] type =
            new string[]
            {
                "Stubby_spin",
                "longLeg_buttWiggle"
            };

        OverrideAnimation(clips[rigIndex], type[rigIndex]);

        StartCoroutine(PlayOnceInitialized());
    }

    public void OverrideIdle(AnimationClip clip, float speed = 1)
    {
        OverrideAnimation(clip, "oobletIdleStub");
    }

    public void OverrideIdle(OobletAnimationGroup grp, float speed = 1)
    {
        var rig = ooblet.GetRigType();
        // Only dance groups change the sync multiplier; any other group resets it to 1.
        danceSyncHelperMultiplier = grp.isDance ? grp.DanceMultiplier(rig) : 1;
        var clip = grp.Get(rig, ooblet.oobletType.species);
        OverrideIdle(clip, speed);
    }

    public void OverrideAnimation(AnimationClip clip, string srcAnimationName)
    {
        var animator = GetAnimator();

        // The override controller is set up once. An override already on the animator is reused;
        // otherwise the current controller is wrapped and installed. Later calls only swap clips
        // by state name.
        if (overrideController == null)
        {
            var existingOverride = animator.runtimeAnimatorController as AnimatorOverrideController;
            if(existingOverride == null)
            {
                overrideController = new AnimatorOverrideController();
                overrideController.runtimeAnimatorController = animator.runtimeAnimatorController;
                animator.runtimeAnimatorController = overrideController;
            }
            else
            {
                overrideController = existingOverride;
            }
        }

        overrideController[srcAnimationName] = clip;
    }

    IEnumerator PlayOnceInitialized()
    {
        // The attack trigger is held back until the animator is initialised.
        while(!GetAnimator().isInitialized)
        {
            yield return null;
        }

        GetAnimator().SetTrigger("attack");
    }

    public void BeHidden()
    {
        if (uiOoblet.activeSelf)
            uiOoblet.SetActive(false);
    }

    void BeShown()
    {
        if(!uiOoblet.activeSelf)
        {
            uiOoblet.SetActive(true);
            // On reactivation the stored frozen flag is applied again so the animator matches it.
            GetAnimator().SetBool("frozen", frozen);
        }

        // Unity's object test also treats a destroyed hook as missing, and then only visibility is
        // updated. The scale is the hook's world scale times the species' UI multiplier.
        if (hookTo == false)
            return;
        uiOoblet.transform.position = hookTo.position;
        uiOoblet.transform.rotation = hookTo.rotation;
        uiOoblet.transform.localScale = hookTo.lossyScale * ooblet.oobletType.scaleMultiplierInUI;
    }

    Transform portraitHook;
    public Transform PortraitHook(int yOffset)
    {
        // The hook is created once and kept. Each call only moves it to the given height and
        // resets its scale to 0.7, keeping the 150 degree facing.
        if (portraitHook == null)
        {
            GameObject hook = new GameObject();
            hook.name = "UIMoblet_portraitHook";
            portraitHook = hook.transform;
            portraitHook.position = new Vector3(-100, yOffset, 150);
            portraitHook.eulerAngles = new Vector3(0, 150, 0);
        }

        portraitHook.position = new Vector3(-100, yOffset, 150);
        portraitHook.transform.localScale = Vector3.one * 0.7f;

        return portraitHook;
    }

    public void BeDrawn(Transform h)
    {
        lastCall = Time.frameCount;
        hookTo = h;
        BeShown();
    }
}
