/*
 * Provides a single copy of the player model for drawing in UI, created on first access and kept
 * across scene loads. CreateUIPlayer strips gameplay components from the copy, moves its renderers
 * to layer 5, and gives it a UI animator that runs on unscaled time. Callers must call BeDrawn
 * every frame they want it visible; BeDrawn records the frame and the hook transform and copies
 * the hook's pose. Update hides the model once a frame passes without a call.
 */
using UnityEngine;

public class UIPlayer : MonoBehaviour
{
    public static UIPlayer instance;
    public static PlayerCreator playerCreator;
    private int lastCall;
    private Transform hookTo;

    public static UIPlayer I()
    {
        if (instance == null) instance = CreateUIPlayer();
        return instance;
    }

    public static UIPlayer CreateUIPlayer()
    {
        // Spawns the second player prefab at the origin with no parent, which DontDestroyOnLoad
        // below needs.
        GameObject obj = Instantiate(DataLibrary.Get().playerPrefab2, Vector3.zero, Quaternion.identity);
        var comp = obj.AddComponent<UIPlayer>();

        playerCreator = obj.GetComponentInChildren<PlayerCreator>();
        playerCreator.inUI = true;

        // Removes the player, animation, layer, follow and navigation components from the copy,
        // leaving the UI animator set below to drive it.
        Destroy(obj.GetComponent<Player>());
        Destroy(obj.GetComponentInChildren<NewFollowbabyTest>());
        Destroy(obj.GetComponentInChildren<PlayerAnimator>());
        Destroy(obj.GetComponentInChildren<PlayerLayerController>());
        Destroy(obj.GetComponent<UnityEngine.AI.NavMeshAgent>());

        Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
        for(int i=0; i<renderers.Length; i++)
        {
            // Layer 5 is Unity's built-in UI layer. updateWhenOffscreen keeps skinned bounds
            // updating so the posed mesh is not culled.
            renderers[i].gameObject.layer = 5;
            if(renderers[i].GetType() == typeof(SkinnedMeshRenderer)) {
                (renderers[i] as SkinnedMeshRenderer).updateWhenOffscreen = true;
            }
        }

        //Copied UI Setup
        var animator = obj.GetComponentInChildren<Animator>();
        animator.speed *= 2;

        // Unscaled time keeps the model animating while Time.timeScale is 0.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        animator.runtimeAnimatorController = DataLibrary.Get().uiPlayerAnimator;
        foreach (var item in comp.gameObject.GetComponentsInChildren<FloppySpine>()) { Destroy(item); }
        Destroy(comp.gameObject.GetComponentInChildren<NewVerticalLerper>());

        DontDestroyOnLoad(obj);

        return comp;
    }

    private void Update()
    {
        if (hookTo == null) { BeHidden(); return; }
        // With BeDrawn at frame 100, the model still shows at frame 101 and hides at frame 102.
        if (Time.frameCount > lastCall + 1) { BeHidden(); return; }
        BeShown();
    }

    public void ParticleEffect(GameObject effect)
    {
        // Spawns the effect at the spine hook with the model's rotation, then moves the effect and
        // every child to layer 5.
        var obj = Instantiate(effect, playerCreator.spine2Hook.position, playerCreator.transform.rotation);
        var objs = obj.GetComponentsInChildren<Transform>();
        obj.layer = 5;
        for (int i = 0; i < objs.Length; i++) { objs[i].gameObject.layer = 5; }
    }

    public void BeHidden()
    {
        if (gameObject.activeSelf) gameObject.SetActive(false);
        // Also returns the lighting system to automatic control on every hide.
        LightingSystem.instance.manualControl = false;
    }

    void BeShown()
    {
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        if (!hookTo) return;
        transform.position = hookTo.position;
        transform.rotation = hookTo.rotation;
        // lossyScale is copied as local scale; this works because the object has no parent.
        transform.localScale = hookTo.lossyScale;
    }

    public void BeDrawn(Transform h)
    {
        lastCall = Time.frameCount;
        hookTo = h;
        BeShown();
    }
}
