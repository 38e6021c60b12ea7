/*
 * Marks a spot the player can sit on and NPCs can use, found by name through a static array of all
 * hooks. Sitting sets a flag that makes Update pin the player to the hook every frame until the
 * cancel button restores the normal idle and game state. NPCBeganHk attaches a prop instance to
 * the hook or to one of the NPC's hands, depending on specialBehaviour. NPCEndHk later removes it,
 * finding it again by the fixed child name it was given.
 */
using UnityEngine;

public class InteractionHook : MonoBehaviour, IInteractable
{
    public AnimationClip clip;
    public StandType standType;
    public SpecialBehaviour specialBehaviour;

    public enum StandType
    {
        free,limited,locked,wander
    }

    public enum SpecialBehaviour
    {
        none, attachStick, attachAngel, attachCup, attachBall
    }

    public static InteractionHook[] hooks;

    bool playerIsSittingOnMe;

    string m_name;
    int m_nameHashed;

    /// <summary>
    /// Lookup order: a null stand point gives null, and a logged special hook is returned whatever
    /// the scene. A stand point marked notApplicable, or one from another scene, gives null.
    /// Otherwise the name lookup result is cached on the stand point for later calls.
    /// </summary>
    public static InteractionHook Find(SceneInfo.StandPoint sp)
    {
        if(sp == null)
        {
            return null;
        }
        if(sp.loggedHook_special != null)
        {
            return sp.loggedHook_special;
        }
        if (sp.scene == SceneTag.notApplicable || sp.scene != GameManager.I().WhatSceneAreWeIn())
        {
            return null;
        }

        if(sp.interactionHook_cached == null)
        {
            sp.interactionHook_cached = Find(sp.name);
        }

        return sp.interactionHook_cached;
    }

    public static InteractionHook Find(string hkName)
    {
        // The shared array is rebuilt when it is missing or empty, or when its first entry reads
        // as null because that object has been destroyed.
        if (hooks == null || hooks.Length == 0 || hooks[0] == null)
        {
            hooks = FindObjectsOfType<InteractionHook>();
        }
        // Matching compares string hash codes against each hook's hash taken in Start, so a hook
        // is matched by the name it had when its Start ran.
        int target = hkName.GetHashCode();
        for (int i = 0; i < hooks.Length; i++)
        {
            if (hooks[i].GetNameHashed() == target)
            {
                return hooks[i];
            }
        }
        Debug.LogError(string.Format("Failed to find hook for: {0} fell back to: {1}", hkName, hooks[0].name));
        return null;
    }
    public bool CanBeInteractedWith()
    {
        return true;
    }
    public string[] FetchHeaders()
    {
        return new string[0];
    }
    public void DetermineAction(PlayerInteraction i)
    {
        i.completeAction += SitOnMe;
    }

    public bool Locked()
    {
        return standType == StandType.locked;
    }

    /// <summary>
    /// Overrides the player's idle clip and enters cutscene state; while the flag is set, Update
    /// keeps the player snapped to this transform.
    /// </summary>
    public void SitOnMe(PlayerInteraction i)
    {
        Player.instance.GetComponent<PlayerAnimator>().OverrideIdleAnimation(clip);
        playerIsSittingOnMe = true;
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
    }
    void Start()
    {
        m_name = this.gameObject.name;
        m_nameHashed = m_name.GetHashCode();
    }
    public string GetName()
    {
        return m_name;
    }
    public int GetNameHashed()
    {
        return m_nameHashed;
    }
    void Update()
    {
        if (playerIsSittingOnMe)
        {
            Player.instance.transform.position = transform.position;
            Player.instance.transform.rotation = transform.rotation;

            // Cancel leaves the seat: it returns to normal state, clears the flag and puts back
            // the standard idle clip.
            if (InputController.I().CancelBtn())
            {
                GameManager.I().TransitionState(GameManager.GameState.normal);
                playerIsSittingOnMe = false;
                Player.instance.GetComponent<PlayerAnimator>().OverrideIdleAnimation(GraphicsLibrary.Get().standardPlayerIdle);
            }
        }
    }

    internal void NPCBeganHk(NPCController nPCController)
    {
        switch (specialBehaviour)
        {
            case SpecialBehaviour.attachStick:
                AttachRightHandProp(nPCController);
                break;
            case SpecialBehaviour.attachCup:
                AttachLeftHandProp(nPCController);
                break;
            case SpecialBehaviour.attachAngel:
            // Angel and ball props go on the hook itself rather than in a hand.
            case SpecialBehaviour.attachBall:
                AttachWorldProp(nPCController);
                break;
            default:
                break;
        }
    }
    internal void NPCEndHk(NPCController nPCController)
    {
        switch (specialBehaviour)
        {
            case SpecialBehaviour.attachStick:
                RemoveRightHandProp(nPCController);
                break;
            case SpecialBehaviour.attachCup:
                RemoveLeftHandProp(nPCController);
                break;
            case SpecialBehaviour.attachAngel:
            case SpecialBehaviour.attachBall:
                RemoveWorldProp(nPCController);
                break;
            default:
                break;
        }
    }

    void AttachWorldProp(NPCController nPCController)
    {
        GameObject attempt2 = Instantiate(prop);
        attempt2.transform.SetParent(transform, false);
        // The fixed name lets RemoveWorldProp find this instance again among the hook's children.
        attempt2.gameObject.name = "interactionHook_prp";
    }
    void RemoveWorldProp(NPCController nPCController)
    {
        Destroy(transform.Find("interactionHook_prp").gameObject);
    }

    void AttachRightHandProp(NPCController nPCController)
    {
        GameObject attempt = Instantiate(prop);
        attempt.transform.SetParent(nPCController.RightHand(), false);
        attempt.gameObject.name = "interactionHook_rightHandProp";
    }

    void AttachLeftHandProp(NPCController nPCController)
    {
        GameObject attempt = Instantiate(prop);
        attempt.transform.SetParent(nPCController.LeftHand(), false);
        attempt.gameObject.name = "interactionHook_leftHandProp";
    }

    void RemoveRightHandProp(NPCController nPCController)
    {
        Destroy(nPCController.RightHand().transform.Find("interactionHook_rightHandProp").gameObject);
    }

    void RemoveLeftHandProp(NPCController nPCController)
    {
        Destroy(nPCController.LeftHand().transform.Find("interactionHook_leftHandProp").gameObject);
    }

    public GameObject prop;
}
