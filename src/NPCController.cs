/*
 * Drives one NPC in the scene, linking its stored status, dialogue, quest cues, battles, movement
 * and animation. Init adds the needed components and starts a coroutine that reruns Tick every 0.1
 * to 0.4 seconds to choose the beckon value. agentDriver is assigned only in Init, and Update,
 * LateUpdate, SwitchState and the dialogue launchers all use it, so Init must run first. Each
 * frame, Update sets the quest particle and the animator parameters, and LateUpdate pins the NPC
 * to a locked interaction hook and turns its head toward the player. Player input arrives through
 * DetermineAction, which queues LaunchDialogue or GiftItem on the interaction's completeAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;


/// <summary>
/// a single NPC
/// </summary>
public class NPCController : MonoBehaviour, IInteractable, IFollowee
{
    /// <summary>
    /// Tick sets this value. dailyo and new_questUpdate spawn the indicator, questUpdate makes Wave
    /// use the clap and quest effect, and none stops Wave from running.
    /// </summary>
    public enum BeckonType
    {
        none,
        questUpdate,
        dailyo,
        new_questUpdate
    }

    /// <summary>
    /// Added by Init rather than set in the inspector.
    /// </summary>
    [System.NonSerialized]
    public AgentDriver agentDriver;
    [System.NonSerialized]
    public Animator animator;

    /// <summary>
    /// Init copies this into NavMeshAgent.baseOffset.
    /// </summary>
    public float verticalOffset;

    /// <summary>
    /// Scales animator.speed by the flattened agent speed, but only while walking or jogging.
    /// </summary>
    public float animatorMultiplier;

    public Transform head;
    public Transform spine;

    Player player;

    /// <summary>
    /// Smoothed head rotation carried from one frame to the next so that Head can ease toward its
    /// target.
    /// </summary>
    private Quaternion lerpedLookRotation;

    /// <summary>
    /// Key for every NPCStatus and StaticNPCData lookup. Init does not assign it, so it has to be
    /// set before Init runs.
    /// </summary>
    [System.NonSerialized]
    public NPCName whom;

    /// <summary>
    /// Each element is expected to carry a FollowBaby component, because HasHappyBabies and
    /// DestroyOnceOffscreenRoutine call GetComponent&lt;FollowBaby&gt;() on it without a null
    /// check.
    /// </summary>
    public GameObject[] instancedFollowBabies;
    /// <summary>
    /// Cached by Init. SwitchState (journey), EndDialogue and EnableNavAgent read it.
    /// </summary>
    NPCStatus npcStatus;

    public Transform hips;

    /// <summary>
    /// SwitchState treats nope the same as standing. specialNoNav makes EnableNavAgent leave the
    /// agent off-mesh. notSet is only the starting value, so the first SwitchState call never
    /// returns early.
    /// </summary>
    public enum BehaviourType
    {
        nope, wander, standing, talkingToPlayer, inBattle, specialNoNav, journey, notSet
    }
    BehaviourType state = BehaviourType.notSet;

    Transform headHookForDialogue;
    public WanderHelper wanderHelper;

    /// <summary>
    /// True only when the NPC takes part in the dance barn match and the current scene is the dance
    /// barn.
    /// </summary>
    public bool feelLikeBattle;

    public const bool loveHearts = false;

    /// <summary>
    /// Lets MaskModeRefresh skip calls that would not change anything. wornMask holds the spawned
    /// mask object while one is worn.
    /// </summary>
    bool wearingMask;
    GameObject wornMask;

    [System.NonSerialized]
    public BattlePlan battlePlan;

    /// <summary>
    /// Created at most once by RefreshDailyoIndicator and never removed in this class.
    /// </summary>
    DailyoIndicator dailyoIndicator;
    public BeckonType beckon = BeckonType.none;

    int currentWalkableNode = -1;

    /// <summary>
    /// Instantiated from the ooblet library on the first BounceNPC call and reused after that.
    /// </summary>
    Animation bouncer;
    [System.NonSerialized]
    Transform mouth;

    NewFollowbabyTest followBabyHooker;

    /// <summary>
    /// A duplicate NPC uses duplicateNPC_interactionHook in place of its stand point, skips head
    /// look and always idles with the battle clip.
    /// </summary>
    public bool amDuplicateNPC;

    public InteractionHook duplicateNPC_interactionHook;

    /// <summary>
    /// Non-null exactly while the quest particle is attached to the head; QuestDingDingDing keeps
    /// it in step with HasInitQuest.
    /// </summary>
    GameObject questDingDing;

    /// <summary>
    /// Set from the current gesture's data and cleared when a none gesture is performed. While it
    /// is true, Head does not touch the head bone.
    /// </summary>
    bool disallowHeadLook;
    AnimationClip overridenGesture;

    /// <summary>
    /// Both values move toward their targets at 2.5 units per second (see AnimatorBehaviour), so
    /// animation changes blend in instead of snapping.
    /// </summary>
    float movingValue;
    float waitingOrDancing;

    /// <summary>
    /// Rebuilt every frame as one of "standing", "talking", "walking" or "jogging".
    /// </summary>
    public string animatorState;

    /// <summary>
    /// DetermineAction does nothing while this is false. EndDialogue clears it for one second.
    /// </summary>
    bool canDialogue = true;
    /// <summary>
    /// Starts far in the past, so the first check in Head passes the six-second gap.
    /// </summary>
    private float timeReacted = -10000;

    /// <summary>
    /// Gives null for playersOwnThoughts; for any other name it returns the scene instance recorded
    /// on that NPC's status.
    /// </summary>
    public static NPCController Get(NPCName whose)
    {
        if (whose == NPCName.playersOwnThoughts)
        {
            return null;
        }

        return NPCStatus.Get(whose).npcInScene;
    }
    /// <summary>
    /// Blocks every later interaction until something sets canDialogue again, which EndDialogue
    /// does.
    /// </summary>
    public void DontAllowInteraction()
    {
        canDialogue = false;
    }
    /// <summary>
    /// Gives false when no cutscene system exists, so SetAgentAvoidance then uses the level it was
    /// asked for.
    /// </summary>
    internal bool InvolvedInCutscene()
    {
        if (NewCutsceneSystem.instance == null)
        {
            return false;
        }

        return NewCutsceneSystem.instance.NPCInvolved(whom);
    }

    public string[] FetchHeaders()
    {
        return new string[] { "simple", StaticNPCData.Get(whom).visualName };
    }
    /// <summary>
    /// Reuses an IKPoint already on the object or adds one, then points it at the given transform.
    /// </summary>
    public void PointAt(Transform hk)
    {
        if (gameObject == null)
        {
            return;
        }
        var ik = gameObject.GetComponent<IKPoint>();
        if (ik == null)
        {
            ik = gameObject.AddComponent<IKPoint>();
        }
        ik.pointAt = hk;
    }

    /// <summary>
    /// The hook object is created once and named after the NPC. Every call moves it to the head's
    /// position but gives it the body's rotation, not the head's.
    /// </summary>
    public Transform GetHeadHookForDialogue()
    {
        if (headHookForDialogue == null)
        {
            headHookForDialogue = new GameObject().transform;
            headHookForDialogue.gameObject.name = whom.ToString() + "_headhook";
        }
        headHookForDialogue.position = head.position;
        headHookForDialogue.rotation = transform.rotation;
        return headHookForDialogue;
    }

    /// <summary>
    /// Does nothing when the mask state would not change. Taking the mask off destroys the worn
    /// object. Putting it on builds a mesh from a library item and attaches it to the head bone.
    /// </summary>
    public void MaskModeRefresh(bool should)
    {
        if (wearingMask == should)
        {
            return;
        }

        if (!should)
        {
            if (wornMask != null)
            {
                GameObject.Destroy(wornMask);
            }
        }
        else
        {
            var newObj = HelperMonkey.MakeMesh(((WearableItem)FullItemLibrary.Get().GetItemByUUID("c7953805c0d509e48b85ac0ff300ea2f")).GetWearableMeshes()[0].Attachable() as Mesh);

            // If the assigned head bone is really a neck bone, the mask goes on its first child
            // whose name contains "head". A bone without "neck" in its name is used as it is.
            var neck = head;
            if (neck.gameObject.name.ToLower().Contains("neck"))
            {
                for (int i = 0; i < neck.childCount; i++)
                {
                    if (neck.GetChild(i).gameObject.name.ToLower().Contains("head"))
                    {
                        neck = neck.GetChild(i);
                        break;
                    }
                }
            }

            // worldPositionStays is false, so the following local values are measured from the
            // bone. The default offset, rotation and scale apply first, and the switch then
            // replaces scale and position for the NPCs it names.
            newObj.transform.SetParent(neck, false);
            newObj.transform.localPosition = new Vector3(0, -0.226f, 0.06f);
            newObj.transform.localEulerAngles = new Vector3(3.276f, 0, 0);
            newObj.transform.localScale = Vector3.one * 22.3608f;

            switch (whom)
            {
                case NPCName.zuffle:
                    newObj.transform.localScale = Vector3.one * 1.629642f;
                    newObj.transform.localPosition = new Vector3(0f, -0.0118f, 0.0088f);
                    break;

                case NPCName.polt:
                    newObj.transform.localScale = Vector3.one * 24.78471f;
                    newObj.transform.localPosition = new Vector3(0f, -0.228f, 0.087f);
                    break;
            }

            wornMask = newObj;
        }

        wearingMask = should;
    }

    public void CreateBattlePlan()
    {
        battlePlan = new BattlePlan();
        battlePlan.CreateBattlePlan(whom, false);
    }

    /// <summary>
    /// Builds a fresh plan, opens the battle planner with it, and reopens this NPC's dialogue if
    /// the player cancels.
    /// </summary>
    public void MakeBattle()
    {
        CreateBattlePlan();
        UIManager.I().GetPanel<UI_BattlePlanner>(null).Init(battlePlan, this);
        UI_BattlePlanner.instance.cancelAction += PlayerCancelledBattle;
    }

    public void PlayerCancelledBattle()
    {
        LaunchDialogue(null);
    }

    /// <summary>
    /// Spawns one copy of each friendship particle prefab at the mouth.
    /// </summary>
    public void Dailyo_New()
    {
        foreach (var obj in GraphicsLibrary.Get().friendshipParticles)
        {
            Instantiate(obj, Mouth().position, Quaternion.identity);
        }
    }

    /// <summary>
    /// Sets up the components and state this controller relies on and starts the beckon ticking.
    /// The whoo argument is used only for feelLikeBattle and npcStatus.
    /// </summary>
    public void Init(NPCName whoo)
    {
        feelLikeBattle = DanceBarnPracticeMatch.NPCIsUsedInDanceBarn(whoo) && GameManager.I().WhatSceneAreWeIn() == SceneTag.danceBarn;

        // DestroySelfAndOoblets lowers this count again.
        LightingSystem.instance.npcs += 1;

        // FootSteps is added only if missing, but AgentDriver is added on every call, so Init is
        // meant to run once per object.
        if (GetComponent<FootSteps>() == null)
        {
            var steps = gameObject.AddComponent<FootSteps>();
            steps.volume = 0.5f;
            steps.justUseAnimationEvents = true;
            steps.disableDust = true;
        }
        animator = GetComponent<Animator>();
        agentDriver = gameObject.AddComponent<AgentDriver>();
        GetComponent<NavMeshAgent>().baseOffset = verticalOffset;
        RefreshDialogueType();
        npcStatus = NPCStatus.Get(whoo);

        StartCoroutine(Tick_Routine());

        RefreshDailyoIndicator();

        MaskModeRefresh(MetaManager.I().UserPrefs().MaskMode());
    }

    /// <summary>
    /// Only creates the indicator, and only once. Setting beckon to none or questUpdate afterwards
    /// does not remove an indicator that already exists.
    /// </summary>
    public void RefreshDailyoIndicator()
    {
        if (beckon == BeckonType.dailyo || beckon == BeckonType.new_questUpdate)
        {
            if (dailyoIndicator == null)
            {
                GameObject g = Instantiate(NPCLibrary.Get().dailyoIndicator);
                dailyoIndicator = g.GetComponent<DailyoIndicator>();
                dailyoIndicator.Init(head, whom, this);
            }
        }
    }

    /// <summary>
    /// Plays a clap with the alarmed effect, bounces with clip 5 and plays a sound at the head.
    /// </summary>
    public void React()
    {
        PerformGesture(DialogueGroup.DialogueGesture.exciteClap, DialogueGroup.DialogueFX.alarmed);
        BounceNPC(5);
        AudioManager.Play3DClip(AudioLibrary.Get().toot2, head.position, 1, 1);
    }

    /// <summary>
    /// The checks run in order: the random chance can skip the wave, then a none beckon stops it,
    /// then any game state other than normal stops it. After that a random daily gesture is chosen,
    /// and questUpdate swaps it for a clap with the quest effect.
    /// </summary>
    public void Wave()
    {
        if (HelperMonkey.PercentBasedChance(25, 100))
        {
            return;
        }

        if (beckon == BeckonType.none)
        {
            return;
        }

        if (GameManager.I().currentState != GameManager.GameState.normal)
        {
            return;
        }

        // The int overload of Random.Range excludes its upper bound, so any index of the array can
        // be picked.
        var gest = NPCLibrary.Get().dailyoGestures[UnityEngine.Random.Range(0, NPCLibrary.Get().dailyoGestures.Length)];
        var fx = DialogueGroup.DialogueFX.gotADailyo;
        if (beckon == BeckonType.questUpdate)
        {
            gest = DialogueGroup.DialogueGesture.exciteClap;
            fx = DialogueGroup.DialogueFX.quest;
        }

        PerformGesture(gest, fx);
        AudioManager.I().PlayByVoiceTag_3D(StaticNPCData.Get(whom).voiceTag, head.position, 0.3f);
    }

    /// <summary>
    /// The random 0.1 to 0.4 second wait keeps NPCs from all ticking on the same frame. The loop
    /// runs until Unity stops the coroutine, for example when the object is disabled or destroyed.
    /// </summary>
    IEnumerator Tick_Routine()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.4f));
            Tick();
        }
    }

    /// <summary>
    /// Priority order: in the normal game state, a most-recent quest that is marked beckonOnFulfil
    /// and has all subquests done makes Tick return early and keeps the current beckon. Otherwise a
    /// world event beckon wins, then a daily, and otherwise beckon becomes none.
    /// </summary>
    private void Tick()
    {
        // the gameplay tension is dropped when the npcs show there's no more quests to do. hence the quest display going ahead of the above func.
        if (GameManager.I().currentState == GameManager.GameState.normal)
        {
            if (NPCStatus.Get(whom).MostRecentQuest() != null)
            {
                if (NPCStatus.Get(whom).MostRecentQuest().questData.beckonOnFulfil && NPCStatus.Get(whom).MostRecentQuest().AllSubQuestsDone())
                {
                    return;
                }
            }
        }

        if (WorldEventChain.NPCShouldBeckon(whom)) // way more specific quest
        {
            beckon = BeckonType.new_questUpdate;
            RefreshDailyoIndicator();
            return;
        }

        if (NPCStatus.Get(whom).NPCHasDaily())
        {
            beckon = BeckonType.dailyo;
            RefreshDailyoIndicator();
            return;
        }

        beckon = BeckonType.none;
    }

    /// <summary>
    /// The helper object is created fresh each time. SwitchState ends it when leaving wander.
    /// </summary>
    void StartWander()
    {
        InteractionHook hook = GetInteractionHook();
        wanderHelper = new GameObject("wanderHelper").AddComponent<WanderHelper>(); // this thing kills itself
        wanderHelper.Go(hook, this);
    }

    /// <summary>
    /// The clip is an index into OobletLibrary clips, 5 by default.
    /// </summary>
    public void BounceNPC(int clip = 5)
    {
        if (bouncer == null)
        {
            bouncer = Instantiate(OobletLibrary.Get().rootBouncer).GetComponent<Animation>();
        }
        HelperMonkey.I().Bounce(OobletLibrary.Get().clips[clip], bouncer, transform);
    }

    /// <summary>
    /// Found once through the child FaceAnimator, then cached.
    /// </summary>
    public Transform Mouth() // meh, it's a one off!
    {
        if (mouth == null)
            mouth = GetComponentInChildren<FaceAnimator>().mouthMesh.transform;
        return mouth;
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    /// <summary>
    /// The this == null check uses Unity's overloaded equality, so a destroyed controller returns
    /// null instead of throwing.
    /// </summary>
    public NavMeshAgent Agent()
    {
        if (this == null)
        {
            return null;
        }
        return GetComponent<NavMeshAgent>();
    }

    /// <summary>
    /// Looks for an existing child hooker first and creates an "fb_hook" child only when none
    /// exists, so repeated calls reuse one hooker.
    /// </summary>
    public void FetchTarget(FollowBaby f)
    {
        if (followBabyHooker == null)
        {
            followBabyHooker = GetComponentInChildren<NewFollowbabyTest>();
        }

        if (followBabyHooker == null)
        {
            var go = new GameObject("fb_hook");
            go.transform.SetParent(transform, false);
            followBabyHooker = go.AddComponent<NewFollowbabyTest>();
        }

        followBabyHooker.FetchTarget(f);
    }

    /// <summary>
    /// True as soon as any follow baby has enough ego to battle; false for a null or empty array.
    /// </summary>
    public bool HasHappyBabies()
    {
        if (instancedFollowBabies == null || instancedFollowBabies.Length == 0)
        {
            return false;
        }
        for (int i = 0; i < instancedFollowBabies.Length; i++)
        {
            if (instancedFollowBabies[i].GetComponent<FollowBaby>().Stats().EnoughEgoToBattle())
            {
                return true;
            }
        }
        return false;
    }

    public void DestroyOnceOffscreen(float wait = 10)
    {
        StartCoroutine(DestroyOnceOffscreenRoutine(wait));
    }

    /// <summary>
    /// After the wait, the routine checks every frame until both the feet position and a point 2
    /// units above are off screen. Only then does it hand the follow babies their own offscreen
    /// removal and destroy this NPC.
    /// </summary>
    public IEnumerator DestroyOnceOffscreenRoutine(float wait = 0)
    {
        yield return new WaitForSeconds(wait);
        while (HelperMonkey.PositionIsOnScreen(transform.position) || HelperMonkey.PositionIsOnScreen(transform.position + Vector3.up * 2))
        {
            yield return null;
        }
        if (instancedFollowBabies != null)
        {
            for (int i = 0; i < instancedFollowBabies.Length; i++)
            {
                instancedFollowBabies[i].GetComponent<FollowBaby>().OC().DestroyOnceOffscreen(0);
            }
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Reuses an existing Interactable or adds one, then routes its interaction calls to this
    /// controller.
    /// </summary>
    public void RefreshDialogueType()
    {
        Interactable i = gameObject.GetComponent<Interactable>();
        if (i == null)
        {
            i = gameObject.AddComponent<Interactable>();
            i.generateMissingMaterials = true;
        }
        i.interactor = this;
    }

    /// <summary>
    /// The checks run in order. In fallback mode the NPC ignores players who talked to it within
    /// the recent window, then world events, then canDialogue. A primary press queues
    /// LaunchDialogue. A secondary press queues GiftItem only if the toggle is running, the hotbar
    /// item is non-empty and giftable, and the NPC is a daily NPC.
    /// </summary>
    public void DetermineAction(PlayerInteraction i)
    {
        if (NPCStatus.Get(whom).dialogueRunningMode == NPCStatus.DialogueRunningMode.fallback)
        {
            // prevents the spammy loop of the generic dialogue and the player getting frustrated!
            if (NPCStatus.Get(whom).TalkedToRecently(24))
            {
                return;
            }
        }

        if (WorldEventChain.DisallowDialogue(whom))
        {
            return;
        }
        var giftable = SystemToggle.HankerbotIsRunning();

        if (!canDialogue)
        {
            return;
        }

        if (i.btnPress == (int)PlayerInteraction.ButtonPress.primary)
        {
            i.completeAction += LaunchDialogue;
        }

        if (i.btnPress == (int)PlayerInteraction.ButtonPress.secondary)
        {
            if (!giftable)
            {
                return;
            }
            if (i.hotbarItem.IsEmpty())
            {
                return;
            }
            if (i.hotbarItem.template.IsGiftable())
            {
                if (StaticNPCData.Get(whom).IsDailyoNPC())
                {
                    i.completeAction += GiftItem;
                }
            }
        }
    }

    /// <summary>
    /// Logs the giftItem statistic only when GiveHanker accepts the item, then starts the thank-you
    /// or refusal dialogue.
    /// </summary>
    public void GiftItem(PlayerInteraction i)
    {
        CollectableItem gifted = i.hotbarItem.template;
        var hanked = NPCStatus.Get(whom).GiveHanker(i);
        if (hanked)
        {
            Stats.Statistics.I().LogAction(Stats.ActionType.giftItem, 1);
        }
        LaunchDialogue_Gift(hanked);
    }

    /// <summary>
    /// A world event can take over the talk action; otherwise the usual talk dialogue starts.
    /// </summary>
    public void LaunchDialogue(PlayerInteraction i)
    {
        if (WorldEventChain.OverrideTalkAction(whom))
        {
            return;
        }

        LaunchTalkDialogue(null);
    }

    /// <summary>
    /// If the NPC has exactly two hanker messages, the replacer dialogues are used: index 0 fills
    /// [hankerThank] on acceptance and index 1 on refusal. Any other count keeps the generic
    /// groups.
    /// </summary>
    public void LaunchDialogue_Gift(bool accept)
    {
        DialogueGroup d = accept ? NPCLibrary.Get().giftThanks : NPCLibrary.Get().giftNoThanks;
        var hh = StaticNPCData.Get(whom).hankerMessages;
        if (hh != null)
        {
            if (hh.Length == 2)
            {
                d = accept ? NPCLibrary.Get().giftThanks_replacer : NPCLibrary.Get().giftNoThanks_replacer;

                DialogueHandler.I().AddStringReplacer("[hankerThank]", hh[accept ? 0 : 1]);
            }
        }
        LaunchTalkDialogue(d);
    }

    /// <summary>
    /// status becomes false when the agent is off the mesh, or when the NPC is not journeying and
    /// its hook is locked. It is passed on to BeginVoluntaryDialogue. After that the NPC is set to
    /// static avoidance, so the player does not push it during the talk.
    /// </summary>
    public void LaunchTalkDialogue(DialogueGroup dg)
    {
        bool status = true;
        if (agentDriver.isOffMesh)
        {
            Debug.Log("because off mesh");
            status = false;
        }
        if (!Journeying())
        {
            if (InteractionHookIsLocked())
            {
                Debug.Log("because locked");
                status = false;
            }
        }
        if (dg != null)
        {
            DialogueHandler.HijackTalkyOrder(dg);
        }
        DialogueHandler.I().BeginVoluntaryDialogue(this, status);
        agentDriver.SetAgentAvoidance(Agent(), DataLibrary.AvoidanceLevel.staticNPC);
    }
    /// <summary>
    /// A duplicate NPC gives its assigned hook. Otherwise the hook comes from the status stand
    /// point, and null means there is no stand point.
    /// </summary>
    private InteractionHook GetInteractionHook()
    {
        if (amDuplicateNPC)
        {
            return duplicateNPC_interactionHook;
        }

        SceneInfo.StandPoint s = NPCStatus.Get(whom).standPoint;

        if (s == null)
        {
            return null;
        }

        return InteractionHook.Find(s);
    }

    public bool Journeying()
    {
        return NPCStatus.Get(whom).IsJourneying();
    }

    /// <summary>
    /// sqrMagnitude above 1 means a speed above 1 unit per second; journeying counts as moving at
    /// any speed.
    /// </summary>
    public bool Moving_ForFollowBaby()
    {
        if (Journeying())
        {
            return true;
        }

        if (Agent().velocity.sqrMagnitude > 1.0f)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves to the opponent stand point in the battle layout and keeps returning there while the
    /// battle lasts.
    /// </summary>
    public void JoinBattle()
    {
        SwitchState(BehaviourType.inBattle);
        Transform hook = BattleHandler.I().LayoutGroup().Find("opponentStandPoint");
        StandAtPoint(hook, true);

        StartCoroutine(KeepMeHere(hook));
    }

    /// <summary>
    /// Every 0.5 seconds while a battle is on, the NPC is sent back if it has drifted more than 1
    /// unit horizontally from the hook.
    /// </summary>
    IEnumerator KeepMeHere(Transform hook)
    {
        while (BattleHandler.currentlyInBattle)
        {
            yield return new WaitForSeconds(0.5f);
            if (HelperMonkey.FlattenedDistance(transform.position, hook.position) > 1.0f)
            {
                StandAtPoint(hook, true);
            }
        }
    }

    public void Teleport(Transform t)
    {
        Teleport(t.position, t.rotation);
    }

    public void Teleport(Vector3 position, Quaternion rot)
    {
        agentDriver.Teleport(position, rot);
    }

    /// <summary>
    /// Does nothing when the state is unchanged. Every state except wander ends the wander helper
    /// first, and then each state passes its own mode to the agent driver.
    /// </summary>
    public void SwitchState(BehaviourType s)
    {
        if (s == state)
        {
            return;
        }

        state = s;

        if (state != BehaviourType.wander)
        {
            if (wanderHelper != null)
            {
                wanderHelper.End();
                wanderHelper = null; // no more desync!            
            }
        }

        if (state == BehaviourType.inBattle)
        {
            agentDriver.SwitchState(state, this);
        }
        else if (state == BehaviourType.wander)
        {
            agentDriver.SwitchState(state, this);
            StartWander(); // this thing kills itself
        }
        else if (state == BehaviourType.talkingToPlayer)
        {
            agentDriver.SwitchState(BehaviourType.talkingToPlayer, this);
            agentDriver.PauseStrolling("hey hello?");
        }
        else if (state == BehaviourType.standing || state == BehaviourType.nope)
        {
            agentDriver.SwitchState(BehaviourType.standing, this);
            agentDriver.PauseStrolling("what now" + state.ToString());
        }
        else if (state == BehaviourType.journey)
        {
            agentDriver.SwitchState(BehaviourType.journey, this);
            // A path that is already underway resumes; only when there is no path does the status
            // journey start walking again.
            if (agentDriver.followPathStatus != AgentDriver.followingPathStatus.none)
            {
                agentDriver.followPathStatus = AgentDriver.followingPathStatus.running;
            }
            else
            {
                npcStatus.currentJourney.WalkMe(this);
            }
        }
    }

    void Update()
    {
        QuestDingDingDing();
        AnimatorBehaviour();
    }

    /// <summary>
    /// Spawns the particle under the head when an initial quest appears and stops its emitters when
    /// the quest is gone, so it is created or ended only on a change.
    /// </summary>
    void QuestDingDingDing()
    {
        bool haveQuest = NPCStatus.Get(whom).HasInitQuest();

        bool have = questDingDing != null;
        if (haveQuest != have)
        {
            if (haveQuest)
            {
                questDingDing = GameObject.Instantiate(GraphicsLibrary.Get().trigger_particleEffect, head);
            }
            else
            {
                AutoDestroy.EndAllParticleEmittersInGameObject(questDingDing);
                questDingDing = null;
            }
        }
    }

    /// <summary>
    /// A null hook logs an error and is ignored. matchRotation chooses whether the NPC ends facing
    /// the hook's rotation.
    /// </summary>
    public void WalkToHere(Transform hook, bool run = false, bool matchRotation = false)
    {
        if (hook == null)
        {
            Debug.LogError("passed a null hook " + whom.ToString());
            return;
        }

        agentDriver.SetDestination(hook, matchRotation ? AgentDriver.DriveRotationMode.matchHook : AgentDriver.DriveRotationMode.none, run);
    }

    /// <summary>
    /// Pauses a journey path rather than clearing it, so SwitchState(journey) can later set it back
    /// to running.
    /// </summary>
    public void MakeNPCStandForDialogue()
    {
        SwitchState(BehaviourType.talkingToPlayer);
        if (agentDriver.followPathStatus != AgentDriver.followingPathStatus.none)
        {
            agentDriver.followPathStatus = AgentDriver.followingPathStatus.paused;
        }
    }

    /// <summary>
    /// A coroutine, so it must be started with StartCoroutine. It blocks interaction for one second
    /// and then returns to whatever the status says the NPC should be doing.
    /// </summary>
    public IEnumerator EndDialogue()
    {
        canDialogue = false;
        yield return new WaitForSeconds(1);
        SwitchState(npcStatus.WhatShouldNPCBeDoing());
        canDialogue = true;
    }

    public bool ReachedTarget()
    {
        return agentDriver.ReachedTarget();
    }

    /// <summary>
    /// Runs after movement and animation each frame. A locked hook snaps the NPC onto the hook's
    /// position and rotation and makes it static, while an unlocked hook lets it be nudged.
    /// Journeying NPCs skip this step.
    /// </summary>
    void LateUpdate()
    {
        if (GetInteractionHook() != null && !Journeying())
        {
            if (InteractionHookIsLocked())
            {
                SetAgentAvoidance(Agent(), DataLibrary.AvoidanceLevel.staticNPC);
                var hook = GetInteractionHook().transform;
                transform.position = hook.position;
                transform.rotation = hook.rotation;
            }
            else
            {
                SetAgentAvoidance(Agent(), DataLibrary.AvoidanceLevel.nudgeableNPC);
            }
        }
        Head();
    }

    /// <summary>
    /// Cutscene actors always get the cutscene avoidance level, whatever level was requested.
    /// </summary>
    private void SetAgentAvoidance(NavMeshAgent navMeshAgent, DataLibrary.AvoidanceLevel lvl)
    {
        DataLibrary.SetAgentAvoidance(navMeshAgent, InvolvedInCutscene() ? DataLibrary.AvoidanceLevel.cutsceneActor : lvl);
    }

    public Renderer GetRenderer()
    {
        return GetComponentInChildren<SkinnedMeshRenderer>();
    }

    /// <summary>
    /// Skipped for duplicates, when there is no spine, head or player, or while a gesture disallows
    /// it. In these cases the head rotation is left as the animator set it.
    /// </summary>
    void Head()
    {
        if (amDuplicateNPC)
        {
            return;
        }

        if (spine == null)
        {
            return;
        }
        if (head == null)
        {
            Debug.LogWarning("you forgot the head");
            return;
        }

        player = Player.instance;
        if (player == null)
        {
            return;
        }

        if (disallowHeadLook)
        {
            return;
        }

        Vector3 dir = player.head.position - head.position;
        Quaternion q = Quaternion.LookRotation(dir);

        // Example: with the player 3 units away and 60 degrees off the spine's facing, the head
        // eases toward the player. At 90 degrees, or 6 units away, it eases back to the spine
        // rotation. At 60 fps the factor is about 0.117 per frame.
        float angle = Quaternion.Angle(spine.rotation, q);
        if (angle > 80 || dir.magnitude > 5)
        {
            lerpedLookRotation = Quaternion.Lerp(lerpedLookRotation, spine.rotation, Time.deltaTime * 7);
        }
        else
        {
            lerpedLookRotation = Quaternion.Lerp(lerpedLookRotation, q, Time.deltaTime * 7);
        }
        head.rotation = lerpedLookRotation;

        // A wave is tried when the player is within 100 degrees and 4 units and 6 seconds have
        // passed since the last try. timeReacted updates even if Wave returns early.
        if (angle < 100)
        {
            if (Time.time - timeReacted > 6)
            {
                if (Vector3.Distance(Player.instance.transform.position, transform.position) < 4)
                {
                    Wave();
                    timeReacted = Time.time;
                }
            }
        }
    }

    bool PlayerIsNear(float distance = 3)
    {
        return PlayerIsNearTo(transform, distance);
    }

    /// <summary>
    /// Uses a strict less-than and returns false when there is no player.
    /// </summary>
    bool PlayerIsNearTo(Transform to, float distance = 3)
    {
        if (Player.instance == null)
        {
            return false;
        }

        if (Vector3.Distance(to.position, Player.instance.transform.position) < distance)
        {
            return true;
        }
        return false;
    }

    public void StandAtPoint(Transform t, bool run = false)
    {
        agentDriver.StandAtPoint(t, run);
    }

    /// <summary>
    /// Marks the driver off-mesh before disabling the agent.
    /// </summary>
    public void DisableNavAgent()
    {
        agentDriver.isOffMesh = true;
        Agent().enabled = false;
    }

    /// <summary>
    /// A specialNoNav NPC stays off-mesh. Any other NPC reinitialises the driver and returns to its
    /// status-chosen state.
    /// </summary>
    public void EnableNavAgent()
    {
        if (state == BehaviourType.specialNoNav)
        {
            agentDriver.isOffMesh = true;
            return;
        }
        agentDriver.Init();
        SwitchState(npcStatus.WhatShouldNPCBeDoing());

    }

    /// <summary>
    /// A none gesture clears the head-look block but plays nothing. Other gestures are looked up by
    /// their enum value and need an animator. The effect is spawned either way.
    /// </summary>
    public void PerformGesture(DialogueGroup.DialogueGesture gesture, DialogueGroup.DialogueFX fx)
    {
        if (gesture == DialogueGroup.DialogueGesture.none)
        {
            disallowHeadLook = false;
        }

        if (animator != null)
        {
            if (gesture != DialogueGroup.DialogueGesture.none)
            {
                var thisGesture = DialogueGestureLibrary.Get().gestures[(int)gesture];
                disallowHeadLook = thisGesture.disallowHeadLook;
                OverrideGesture(thisGesture.clip);
                StartCoroutine(PlayGesture(thisGesture.upperBodyOnly));
            }
        }

        InstanceFX(fx);
    }

    /// <summary>
    /// Saves each layer's current state and time, swaps the gesture clip, then calls Update(0) and
    /// replays every layer from the saved time. This keeps the swap from restarting the running
    /// animation. The same clip twice is skipped.
    /// </summary>
    void OverrideGesture(AnimationClip clip)
    {
        if (overridenGesture == clip)
        {
            return;
        }
        if (overrideController == null)
        {
            overrideController = new AnimatorOverrideController();
            overrideController.runtimeAnimatorController = animator.runtimeAnimatorController;
            animator.runtimeAnimatorController = overrideController;
        }

        var anims = new AnimatorStateInfo[animator.layerCount];
        for (int i = 0; i < animator.layerCount; i++)
        {
            anims[i] = animator.GetCurrentAnimatorStateInfo(i);
        }

        overrideController["stubClip_gesture"] = clip;

        animator.Update(0); // stop moonwalking!

        for (int i = 0; i < animator.layerCount; i++)
        {
            animator.Play(anims[i].nameHash, i, anims[i].normalizedTime);
        }

        overridenGesture = clip;
    }

    /// <summary>
    /// Waits until the animator is initialised. An upper-body-only gesture sets layer 2's weight to
    /// 0, and any other gesture sets it to 1, before firing the trigger.
    /// </summary>
    IEnumerator PlayGesture(bool upperBodyOnly)
    {
        while (!animator.isInitialized)
        {
            yield return null;
        }
        if (upperBodyOnly)
        {
            animator.SetLayerWeight(2, 0);
        }
        else
        {
            animator.SetLayerWeight(2, 1);
        }
        animator.SetTrigger("gesture");
    }

    /// <summary>
    /// Spawns the effect prefab, picked by its enum value, 0.4 units above the head with the
    /// prefab's own rotation.
    /// </summary>
    void InstanceFX(DialogueGroup.DialogueFX fx)
    {
        if (fx == DialogueGroup.DialogueFX.none)
        {
            return;
        }

        GameObject g = DataLibrary.Get().dialogueFX[(int)fx];
        Instantiate(g, head.transform.position + Vector3.up * 0.4f, g.transform.rotation);
    }

    bool InteractionHookIsLocked()
    {
        var hk = GetInteractionHook();
        if (hk != null)
        {
            return hk.Locked();
        }
        return false;
    }

    AnimationClip curIdleClip;

    /// <summary>
    /// Speed counts as zero when the NPC is standing on a locked hook and not journeying. Example:
    /// with the hook unlocked and a speed of 0.7 at or below the jogging threshold, the state is
    /// "walking" and animator.speed becomes 0.7 times animatorMultiplier.
    /// </summary>
    void AnimatorBehaviour()
    {
        if (amDuplicateNPC)
        {
            OverrideIdleAnimation(NPCLibrary.Get().npcBattleClip);
            return;
        }

        bool useHook = false;
        var spd = agentDriver.GetCurrentFlattenedSpeed();
        if (!Journeying())
        {
            if (InteractionHookIsLocked())
            {
                spd = 0;
            }
        }

        animatorState = "standing";

        if (state == BehaviourType.talkingToPlayer)
        {
            if (Journeying() || !InteractionHookIsLocked())
            {
                animatorState = "talking";
            }
        }

        if (agentDriver.IsMoving() || spd > 0.5)
        {
            animatorState = "walking";
            if (spd > NumberLibrary.Get().npc_joggingThreshold)
            {
                animatorState = "jogging";
            }
        }

        // movingValue goes from -0.05 to 1.05 in about 0.44 seconds at 2.5 per second. The
        // overshoot past 0 and 1 lets the blend reach its ends before the value stops.
        movingValue = Mathf.MoveTowards(movingValue, animatorState == "jogging" ? 1.05f : -0.05f, Time.deltaTime * 2.5f);
        waitingOrDancing = Mathf.MoveTowards(waitingOrDancing, animatorState == "standing" ? 1 : 0, Time.deltaTime * 2.5f);

        float mx = 1f;
        if (animatorState != "standing" && animatorState != "talking")
        {
            mx = spd * animatorMultiplier;
        }

        if (animator.isInitialized)
        {
            animator.SetBool("moving", animatorState == "walking" || animatorState == "jogging");
            animator.SetFloat("movingValue", movingValue);

            animator.SetBool("talking", animatorState == "talking");
            animator.speed = mx;
        }

        // The battle idle wins in battle. Without a hook, while journeying, or with a clipless
        // hook, the fallback idle plays. Only otherwise is the hook's own clip used, and the hook
        // is told the NPC began using it.
        AnimationClip idleClip = null;
        if (state == BehaviourType.inBattle)
        {
            idleClip = NPCLibrary.Get().npcBattleClip;
        }
        else if (GetInteractionHook() == null || Journeying() || GetInteractionHook().clip == null)
        {
            idleClip = NPCLibrary.Get().fallbackAnimationClip;
        }
        else // normal idle/dance
        {
            useHook = true;
            UsingHk(GetInteractionHook());
            idleClip = GetInteractionHook().clip;
        }

        if (!useHook)
        {
            NotUsingHk();
        }

        OverrideIdleAnimation(idleClip);
    }
    /// <summary>
    /// The hook this NPC last reported using, so that begin and end are each sent to a hook once
    /// per change.
    /// </summary>
    InteractionHook lastHk;
    private void NotUsingHk()
    {
        if (lastHk == null)
        {
            return;
        }

        lastHk.NPCEndHk(this);

        lastHk = null;
    }

    private void UsingHk(InteractionHook interactionHook)
    {
        if (lastHk == interactionHook)
        {
            return;
        }

        lastHk = interactionHook;
        interactionHook.NPCBeganHk(this);
    }

    public AnimatorOverrideController overrideController;

    /// <summary>
    /// Creates the override controller on first use, shared with OverrideGesture. After that it
    /// replaces the idle stub clip only when a different clip is asked for.
    /// </summary>
    public void OverrideIdleAnimation(AnimationClip clip)
    {
        if (curIdleClip == clip)
        {
            return;
        }

        curIdleClip = clip;

        if (overrideController == null)
        {
            overrideController = new AnimatorOverrideController();
            overrideController.runtimeAnimatorController = animator.runtimeAnimatorController;
            animator.runtimeAnimatorController = overrideController;
        }

        overrideController["stubClip_idle"] = clip;
    }

    private Transform rightHand_cache;
    public Transform RightHand()
    {
        rightHand_cache = GetChildContainsName("righthand", rightHand_cache);
        return rightHand_cache;
    }

    private Transform leftHand_cache;
    public Transform LeftHand()
    {
        leftHand_cache = GetChildContainsName("lefthand", leftHand_cache);
        return leftHand_cache;
    }

    /// <summary>
    /// Returns the first transform, the object itself included, whose name contains the text in any
    /// letter case. A null result is not cached, so a missing hand is searched for on every call.
    /// </summary>
    private Transform GetChildContainsName(string name, Transform cached)
    {
        if (cached != null)
        {
            return cached;
        }

        Transform[] children = GetComponentsInChildren<Transform>();

        foreach (var t in children)
        {
            if (t.gameObject.name.ToLower().Contains(name.ToLower()))
            {
                return t;
            }
        }
        return null;
    }

    /// <summary>
    /// Lowers the lighting NPC count raised in Init, destroys each follow baby that still exists,
    /// then destroys this object if it has not already been destroyed.
    /// </summary>
    public void DestroySelfAndOoblets()
    {
        LightingSystem.instance.npcs -= 1;

        if (instancedFollowBabies != null)
        {
            for (int i = 0; i < instancedFollowBabies.Length; i++)
            {
                if (instancedFollowBabies[i] != null)
                {
                    Destroy(instancedFollowBabies[i].gameObject);
                }
            }
        }
        if (this != null && gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
