/*
 * Runs a turn-based card battle as a single MonoBehaviour. Behind a fade it moves the player, the
 * following creatures, an NPC copy and the opponent creatures into a spawned arena, forms the
 * teams, and then drives play through TransitionState, a state machine over BattleState. Each turn
 * deals a hand and ticks effects; moves are then chosen by player input or by BattleEnemyAI and
 * performed by coroutines that animate, apply the move and return through EndMoveTransitionState.
 * Once WhoHasWon reports a result, the won or lost routine hands out XP and rewards, and EndBattle
 * restores the world one guarded step at a time before destroying the handler. Every frame, Update
 * redraws the rings, the targeting line and the global darkening shader values and reads
 * target-selection input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Team index 0 is always the player's side and any other index the enemy's, in every method that
/// takes an int team.
/// </summary>
public class BattleHandler : MonoBehaviour {

	/// <summary>
	/// Filled lazily by I(). StateIs returns false while this is null, so static callers can query
	/// state outside a battle.
	/// </summary>
	public static BattleHandler instance;

	/// <summary>
	/// Set true in AttemptToInitiateBattle and back to false in the first step of EndBattle, before
	/// the fade-out.
	/// </summary>
	public static bool currentlyInBattle;
    /// <summary>
    /// Copied from battleData.enemyNPC when a battle is started and not cleared in this class.
    /// </summary>
    public static NPCController npcInBattle;

    BattleOoblet lastSelectedPlayerCreature;
    
	/// <summary>
	/// Set by the won and lost routines; BeginBattleCoroutine polls it so it can restore default
	/// raycasting once the battle is over.
	/// </summary>
	public bool battleHasEnded;
	/// <summary>
	/// TransitionState has a branch for most of these. Entering none or opponentEndTurn only stores
	/// the value and refreshes the ring meshes.
	/// </summary>
	public enum BattleState {
        none,
        playerChooseMove,
        playerConfirmTarget,
        playerPerformMove,
        playerEndTurn,
        playerConfirmMove,

        opponentBeginTurn,
        opponentPerformMove,
        opponentEndTurn,
        opponentChooseMove,
        
        playerBeginTurn,

        wonBattle,
        lostBattle,
        playerAttemptingToFlee,
        playerChooseTarget
	}
    /// <summary>
    /// Change this only through TransitionState, which runs EndState on the old value and then the
    /// entry logic of the new one.
    /// </summary>
    public BattleState battleState_new;
	/// <summary>
	/// The battle being fought, set by AttemptToInitiateBattle and read everywhere through BD().
	/// </summary>
	public BattleData battleData;
	public BattleTeam playerTeam;
	public BattleTeam enemyTeam;

    /// <summary>
    /// The move being targeted or performed. It is shared by ring scaling, the targeting line,
    /// click handling and the perform coroutines. CollectInvolvedOoblets fills its targets and
    /// participants, and OpponentChooseMove replaces it with the AI's pick.
    /// </summary>
    public MoveInBattle chosenMove_new;

    /// <summary>
    /// Cache for LayoutGroup(); null until that method first spawns the layout.
    /// </summary>
    public Transform layoutGroup;

	/// <summary>
    /// The spawned copy of the arena
    /// </summary>
    public GameObject arena;

    /// <summary>
    /// Incremented on every player and opponent begin-turn, so one round is two turns. The player's
    /// turns get odd ids (1, 3, ...) and the opponent's get even ids.
    /// </summary>
    public int currentTurnID;
    /// <summary>
    /// Counts performed moves across the whole battle. The new value is handed to CompleteMove,
    /// which looks up movePlayedTwice modifications by it.
    /// </summary>
    public int currentMoveID;
    /// <summary>
    /// Reset to 0 whenever either side begins a turn and incremented per move, so it counts moves
    /// within the current turn.
    /// </summary>
    public int currentMoveID_withinTurn;

    /// <summary>
    /// Created in CreateBattleRings. BattleRings moves it each frame and SelectedOobletChanged
    /// toggles its four child arrows.
    /// </summary>
    Transform selectionArrows;

    /// <summary>
    /// Scratch transform built by CT(). Each centre method moves it, so every returned transform is
    /// this same object and shows only the latest placement.
    /// </summary>
    Transform movingCameraTarget;

    /// <summary>
    /// Derived in RoundsRemaining as currentTurnID / 2 with integer division; for example turn 5
    /// gives 2 rounds so far and 7 remaining.
    /// </summary>
    public int roundsSoFar;
    public int roundsRemaining;
    public const int maxRounds = 9;
    /// <summary>
    /// When true, EndBattle leaves the game state as it is instead of returning it to normal.
    /// </summary>
    public bool cutsceneWillHappenAfterBattle;

    public const bool fancyDark = false;
    public const bool butBoth = false;

    /// <summary>
    /// Each counter goes up by one when its team begins a turn.
    /// </summary>
    int battleFatigueValue_team0; 
    int battleFatigueValue_team1;


    /// <summary>
    /// Set to the player's creature count in TeleportAllParticipants. It selects PointsTarget and
    /// is used as participantsNumber - 1 to index the per-count action point and hand size tables,
    /// so it has to be at least 1 for those lookups.
    /// </summary>
    public int participantsNumber = 1;

    public float targetColorAmt;
    /// <summary>
    /// Written every frame in Update from the alpha of the sampled gradient colour, alongside
    /// shaderColor.
    /// </summary>
    public float colorAmt;
    public Color shaderColor;

    /// <summary>
    /// The creature under the selection arrows. Only SelectPlayerTarget changes it, and
    /// SelectedOobletChanged reads it to decide which arrows to show.
    /// </summary>
    [System.NonSerialized]
    BattleOoblet lastSelectedOoblet;

    /// <summary>
    /// Lazy singleton: returns the cached instance, otherwise searches the scene, otherwise creates
    /// a new GameObject with this component. Because EndBattle destroys the handler and Unity
    /// treats a destroyed object as false, the next call after a battle finds or builds a fresh
    /// one.
    /// </summary>
    public static BattleHandler I()
	{
		if (!instance) instance = FindObjectOfType<BattleHandler>();
		if (!instance)
		{
			Debug.Log("BATTLEHANDLER CREATE");
			instance = new GameObject().AddComponent<BattleHandler>();
			instance.gameObject.name = "BattleHandler";
		}
		return instance;
	}

	/// <summary>
	/// The first call spawns the first entry of battleLayoutPrefabs at the scene's arena hook and
	/// caches it; later calls return the cache. The layout supplies named children such as
	/// playerPoint and cameraTarget.
	/// </summary>
	public Transform LayoutGroup()
	{
		if (layoutGroup != null) return layoutGroup;

		Transform arenaLocation = SceneData.instance.arenaBattleHook;

		GameObject instance = Instantiate(DataLibrary.Get().battleLayoutPrefabs[0], arenaLocation.position, arenaLocation.rotation);

		layoutGroup = instance.transform;
		return layoutGroup;
	}

    #region "debuggers"
	/// <summary>
	/// IMGUI debug panel, so it must run inside an OnGUI pass. Each button calls
	/// LevelMatchEnemyOoblets with a level array and a count equal to that array's length, for
	/// example {1, 2, 3} with 3. These buttons work with no handler present; the per-instance pages
	/// need one.
	/// </summary>
	public static void Static_DebugGUI(int page = 0)
	{

        if (GUILayout.Button("test level match - 3,3,3"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[]{3,3,3}, 3);
        }

        if (GUILayout.Button("test level match - 2,2,2"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 2,2,2}, 3);
        }

        if (GUILayout.Button("test level match - 1"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 1}, 1);
        }

        if (GUILayout.Button("test level match - 1,2"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 1, 2 }, 2);
        }

        if (GUILayout.Button("test level match - 1,2,3"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 1, 2, 3 }, 3);
        }


        if (GUILayout.Button("test level match - 3"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 3 }, 1);
        }

        if (GUILayout.Button("test level match - 2"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 2 }, 1);
        }

        if (GUILayout.Button("test level match - 35"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 35 }, 1);
        }

        if (GUILayout.Button("test level match - 10,12"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 10, 12 }, 2);
        }


        if (GUILayout.Button("test level match - 10"))
        {
            BattleData.LevelMatchEnemyOoblets(new int[] { 10 }, 1);
        }

        // Without a live handler only the level-match buttons appear; page 0 or any other page
        // needs the instance.
        if (instance == null)
        {
            GUILayout.Box("no instance of this class exists yet");
            return;
        }
        if (page == 0)
            instance.Instance_DebugGUI();
        else instance.Instance_DebugGUI2();
    }

    public void Instance_DebugGUI2() {
        BattleSpectatorSystem.I().DebugGUI();
    }

    /// <summary>
    /// Team 0 reads the player's hand and any other value the enemy's; a null hand counts as 0
    /// cards.
    /// </summary>
    public int CurrentHandSizeOfTeam(int team)
    {
        List<MoveInBattle> handOfTeam = team == 0? playerTeam.hand : enemyTeam.hand;
        if (handOfTeam != null)
        {
            return handOfTeam.Count;
        }
        else return 0;
    }

	/// <summary>
	/// Debug actions act directly on team state. NEARLY WIN leaves the player one point short of
	/// PointsTarget, and clearing the enemy deck replaces both hand and deck with empty lists.
	/// </summary>
	public void Instance_DebugGUI()
	{
        if (GUILayout.Button("<color=green>re-deal player hand</color>"))
        {
            playerTeam.ReDealHand();
        }
        if (GUILayout.Button("<color=green>re-deal player hand bigger</color>"))
        {
            playerTeam.ReDealHand(true);
        }
        if (GUILayout.Button("NEARLY WIN"))
        {
            playerTeam.teamPoints = PointsTarget() - 1;
        }
        if (GUILayout.Button("<color=red>clear enemy deck</color>"))
        {
            enemyTeam.hand = new List<MoveInBattle>();
            enemyTeam.deck = new List<MoveInBattle>();
        }

        if (GUILayout.Button(BattleData.DebugOobletXP ? "Give Normal XP" : "Give Lots of XP"))
        {
            BattleData.DebugOobletXP = !BattleData.DebugOobletXP;
        }
	}
    #endregion

    /// <summary>
    /// Routes the death to the team object by the creature's team index; anything that is not 0
    /// goes to the enemy.
    /// </summary>
    public void OobletDied(BattleOoblet oob)
    {
        if (oob.team == 0) playerTeam.OobletDied();
        else enemyTeam.OobletDied();
    }

    public void AddToHand(BattleTeam team, int number, bool costsZeroThisTurn)
    {
        team.AddToHand(number, costsZeroThisTurn);
    }

    /// <summary>
    /// Picks the team object by index and also tells it whether it is the player's team.
    /// </summary>
    public void DiscardRandomCard(int team, int number)
    {
        BattleTeam t = team == 0? playerTeam : enemyTeam;
        t.DiscardRandomCard(number, team == 0);
    }

    #region "initiate battle" 
	/// <summary>
	/// Entry point of a battle. It marks the primary wild creature as seen, starts battle music and
	/// a sting, stores the data, moves the game to preBattle and starts TeleportAllParticipants,
	/// which ends by calling BeginBattle.
	/// </summary>
	public void AttemptToInitiateBattle(BattleData bd, int mode = 0)
	{
        // Logging is skipped when the data has no primary wild creature or that entry has no
        // creature stats.
        BattleableOoblet bo = bd.GetPrimaryWildOoblet();
        if (bo != null)
        {
            if (bo.oob != null) {
                
                Stats.LoggedOoblet.Seen(bo.oob);
            }
        }

        MusicManager.I().TransitionToThisMusic(BattleLibrary.Get().RandomBattleMusic(),.5f, 1,0);

        AudioManager.I().Play2D(AudioLibrary.Get().bongo, 1, 1);
		currentlyInBattle = true;
		battleData = bd;
        npcInBattle = battleData.enemyNPC;
		GameManager.I().TransitionState(GameManager.GameState.preBattle);

        StartCoroutine(TeleportAllParticipants());
	}

    #region "Teleports & initiate battle"
	/// <summary>
	/// Places the player on the hook and overrides the idle animation. ToggleRenderers is called
	/// only while the player is invisible, so a visible player is left as is.
	/// </summary>
	public void TeleportPlayer(Transform h)
	{
		Player.instance.Teleport(h.position,h.rotation);

        if (Player.instance.invisible)
        {
            Player.instance.ToggleRenderers();
        }

		Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[5]);
	}

    /// <summary>
    /// Each current follower becomes a spectator and is placed on the hook's child with the same
    /// index. When OutOfRange reports the index past the hook's children, child 0 is reused, so
    /// extra followers share that spot.
    /// </summary>
    void TeleportPlayerOoblets()
    {
        Debug.Log("did try to teleport player ooblets");
        // Found by name in the scene. TeleportAllParticipants calls GetArena before this runs, so
        // the spawned arena normally provides it; if it is missing, this line throws.
        Transform hook = GameObject.Find("battleArena_playerHook").transform;
        List<PlayerOoblet> currentNon_BattleOoblets = OobletManager.I().GetCurrentFollowBabies();
        for (int i = 0; i < currentNon_BattleOoblets.Count; i++)
        {
            Transform h = null;

            if (HelperMonkey.OutOfRange(i, hook.childCount))
            {
                h = hook.GetChild(0);
            }
            else
            {
                h = hook.GetChild(i);
            }

            currentNon_BattleOoblets[i].OC().BecomeSpectator();

            currentNon_BattleOoblets[i].OC().Teleport(h.position, h.rotation);
        }
    }


	/// <summary>
	/// NPCName.nobody means no NPC takes part. Otherwise a duplicate of the named NPC is requested
	/// at the hook and, if one comes back, teleported there.
	/// </summary>
	void TeleportNPC(Transform hook, NPCName whom)
	{
        if (whom == NPCName.nobody)
        {
            return;
        }
        NPCController copy = WorldManager.I().GetDuplicateNPC(whom, hook.transform, true);
        if(copy != null)
        {
            copy.Teleport(hook.position, hook.rotation);
        }
        
    }

    /// <summary>
    /// Each enemy gets a stand hook from StandHook(index, count, 1). NPC-owned and wild-friend
    /// creatures with no instance in the world are spawned there. Any other entry that already has
    /// a controller is teleported, and an entry with neither is left where it is.
    /// </summary>
    void TelportOpponentOoblets() 
    {

		List<BattleableOoblet> Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets = BD().GetEnemyOoblets();

		for (int i = 0; i < Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets.Count; i++) //don't need setup - these are jsust copies
		{
            Transform hook = BD().StandHook(i, Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets.Count,1);

            if (Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].battleOobletType == BattleableOoblet.BattleOobletType.npcOoblet 
				&& Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].oob.oobletInWorld == null)
            {
                //create new copy of npc battle oob
                Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].oob.oobletType.SpawnOoblet(Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].oob,hook.position,hook.rotation);

            }
            else if (Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].battleOobletType == BattleableOoblet.BattleOobletType.wildFriend
                && Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].oob.oobletInWorld == null)
            {
                //create new copy of wild battle oob
                Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].oob.oobletType.SpawnOoblet(Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].oob, hook.position, hook.rotation);

            }
            else if (Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].oob.OC() != null)
            {
                Battle_oobletInWorldVersionNeedsSpawning_CopiesOfNonBattleOoblets[i].oob.OC().Teleport(hook.position, hook.rotation);
            }

		}
	}

    IEnumerator Delay_LookAtOpponentOoblets()
    {
        yield return new WaitForSeconds(Timing(10));
        CameraLerp.instance.ChangeTarget(LayoutGroup().Find("allOpponents_cameraTarget"));
    }

    /// <summary>
    /// Every involved creature with a controller gets the same standard idle override; entries
    /// without a controller are skipped.
    /// </summary>
    void OverrideIdles()
    {
        foreach(BattleableOoblet b in (BD().involvedOoblets))
        {
            OobletController c = b.oob.OC();
            if (c == null)
                continue;
            c.OverrideIdle(OobletLibrary.Get().standardIdles[1],1);
        }
    }

	/// <summary>
	/// Teleports everyone while the screen is black, then opens the battle. The order matters:
	/// fade, teleport, fetch both teams, take the player count, wait, fade back, snap the spin
	/// camera, wait again, BeginBattle. With fast set, both fades shrink to .1 s and both waits to
	/// a quarter.
	/// </summary>
	IEnumerator TeleportAllParticipants(bool fast = false)
	{
        Debug.Log("teleporting all participants");

		StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(fast?.1f:.5f, fast? .1f : .5f, FadeInFadeOut.fademode.both));
		// Waits until the fade-to-black has finished, so none of the teleports below are seen
		// happening.
		while (FadeInFadeOut.I().alreadyFading)
		{
			yield return null;
		}

		TeleportPlayer(GetArena().Find("battleArena_playerHook"));

        TeleportPlayerOoblets();

       // If the scene has an opponentStandPoint object, the NPC copy goes there; otherwise it goes
       // to the arena's opponent hook.
       GameObject stand = GameObject.Find("opponentStandPoint");
       Transform whereIsArena = GetArena().Find("battleArena_opponentHook");

        Transform destination = stand == null ? whereIsArena : // if we didn't stand at a stand then tele baddies to arena
			stand.transform;

		TeleportNPC(destination, BD().enemyNPC_whom); //NPC copy teleports to other copy of NPC, and sits down if the npc has a "standPoint" enabled

		TelportOpponentOoblets();

        OverrideIdles();

        // The fetch has to come first, because GetPlayerOoblets returns what it stored. The
        // returned count becomes participantsNumber.
        BD().FetchPlayerOoblets(); //set "playerOoglets" in bd
		List<BattleableOoblet> playerCreatures = BD().GetPlayerOoblets();

        BD().FetchEnemyOoblets(); //set "enemyOoblets" in bd

        participantsNumber = playerCreatures.Count;

        GameManager.I().TransitionState(GameManager.GameState.preBattle); //turn off AI NPCS

		yield return new WaitForSeconds(Timing(11) * (fast ? .25f : 1));

		StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(fast ? .1f : 1, 0, FadeInFadeOut.fademode.both));
		CameraLerp.instance.ChangeTarget(GetArena().Find("battleArena_centre"));
		CameraLerp.instance.SwitchState("battleInit_cameraSpin");
		CameraLerp.instance.InstantSnapToState();
		yield return new WaitForSeconds(Timing(12) * (fast ? .25f : 1));

		BeginBattle();
	}

    #endregion

    #region "Battle Arena"
    /// <summary>
    /// Spawns the arena prefab at the scene's arena hook on first use and caches it;
    /// EndBattleCleanup destroys it.
    /// </summary>
    public Transform GetArena()
	{

		if (arena != null)
		{
			return arena.transform;
		}


		arena = Instantiate(BattleLibrary.Get().necessaryBattleAssetsPrefab);
		arena.transform.position = SceneData.instance.arenaBattleHook.position;
		arena.transform.rotation = SceneData.instance.arenaBattleHook.rotation;

		return arena.transform;
	}

    /// <summary>
    /// battleRings is laid out as player, enemy, player-target, enemy-target. For example, team 1
    /// with target set reads index 1 + 2 = 3.
    /// </summary>
    Mesh GetRing(int team, bool target)
    {
        return BattleLibrary.Get().battleRings[team + (target? 2 : 0)];
    }

    /// <summary>
    /// Gives every living member of both teams a shadowless ring mesh and then spawns the selection
    /// arrows. It runs after FormTeams in BeginBattle because it reads the teams' living members;
    /// creatures that are not alive at this point never get a ring.
    /// </summary>
    void CreateBattleRings()
    {
        for (int i = 0; i < playerTeam.LivingMembers().Count; i++)
        {
            GameObject ring = HelperMonkey.MakeMesh_CustomMaterial(
                    GetRing(0, false),
                    GraphicsLibrary.Get().specMat);
            playerTeam.LivingMembers()[i].ring = ring;

                    ring.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        for (int i = 0; i < enemyTeam.LivingMembers().Count; i++)
        {
            GameObject ring = HelperMonkey.MakeMesh_CustomMaterial(
                    GetRing(1, false),
                    GraphicsLibrary.Get().specMat);

            ring.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            enemyTeam.LivingMembers()[i].ring = ring;


            
        }

        selectionArrows = Instantiate(BattleLibrary.Get().selectionArrows).transform;
    }

    /// <summary>
    /// Runs on every state change. In the two confirm states every ring switches to its team's
    /// target mesh, and in any other state back to the plain mesh. Creatures without a ring are
    /// skipped.
    /// </summary>
    void Rings_StateChanged()
    {
        bool forLookAt = false;
        if (battleState_new == BattleState.playerConfirmTarget || battleState_new == BattleState.playerConfirmMove)
        {
            forLookAt = true;
        }

        foreach (BattleableOoblet b in BD().involvedOoblets)
        {
            if (b.BattleOoblet().ring == null)
                continue;
            b.BattleOoblet().ring.GetComponent<MeshFilter>().sharedMesh = GetRing(b.BattleOoblet().team, forLookAt);
        }
    }

    /// <summary>
    /// True when no handler exists, because StateIs returns false in that case.
    /// </summary>
    public static bool StateIsNot(BattleState state)
    {
        return !StateIs(state);
    }

    public static bool StateIs(BattleState state)
    {
        if (instance == null) return false;
        return instance.battleState_new == state;
    }

    /// <summary>
    /// Runs every frame. It picks a scale for each ring and eases toward it. The owner of the
    /// selected card gets .4544499 while choosing. While confirming a target, valid targets get .45
    /// and the final target 1; the final-target check comes second, so it wins. Dead creatures
    /// always end at 0.
    /// </summary>
    void BattleRings()
    {
        //non event based

        if (BD() == null) return;
        if (BD().involvedOoblets == null) return;

        for (int i = 0; i < BD().involvedOoblets.Count; i++)
        {
            BattleOoblet o = BD().involvedOoblets[i].BattleOoblet();
            if (o == null) continue;
            GameObject ringObject = o.ring;
            if (ringObject == null) continue;

            float appropriateScale = 0;

            if (battleState_new == BattleState.playerChooseMove && BattleCardInHand.selectedCard != null && BattleCardInHand.selectedCard.move.owner == o)
            {
                appropriateScale = .4544499f;
            }

            if (battleState_new == BattleState.playerConfirmTarget && chosenMove_new != null && chosenMove_new.appropriateTargets != null)
            {
                if (chosenMove_new.appropriateTargets.Contains(o))
                {
                    appropriateScale = .45f;
                }
                if (chosenMove_new.finalTarget == o)
                {
                    appropriateScale = 1;
                }
            }

            
            if (o.Stats().dead)
            {
                appropriateScale = 0;
            }

            // Each frame closes deltaTime × 8 of the gap to the goal scale; at 60 fps that is
            // about 13 percent per frame.
            ringObject.transform.localScale = Vector3.Lerp(ringObject.transform.localScale, Vector3.one * appropriateScale, Time.deltaTime * 8);

            // The ring is placed again every frame, slightly above the creature, so it follows any
            // movement.
            ringObject.transform.position = o.transform.position + Vector3.up * .04f;
            
        }

        // The arrows sit on the last selected creature and copy the camera's rotation so they face
        // the view.
        if (lastSelectedOoblet != null)
        {
            selectionArrows.position = lastSelectedOoblet.transform.position;
            selectionArrows.rotation = CameraLerp.instance.transform.rotation;
        }
    }

    /// <summary>
    /// For each of the four screen directions it asks for the nearest creature that way; an arrow
    /// shows only if the answer differs from the current selection. GetRelativeDirectionCreature
    /// returns the creature it started from when none is found, which is why the comparison is
    /// needed. While confirming a target, only valid targets count.
    /// </summary>
    void SelectedOobletChanged()
    {
        bool notMove = battleState_new == BattleState.playerConfirmTarget;

        BattleOoblet showLeft = GetRelativeDirectionCreature(notMove, Vector3.left ,lastSelectedOoblet);
        bool left = showLeft != null && showLeft != lastSelectedOoblet;

        BattleOoblet showRight = GetRelativeDirectionCreature(notMove, Vector3.right, lastSelectedOoblet);
        bool right = showRight != null && showRight != lastSelectedOoblet;

        BattleOoblet showUp = GetRelativeDirectionCreature(notMove, Vector3.forward, lastSelectedOoblet);
        bool up = showUp != null && showUp != lastSelectedOoblet;

        BattleOoblet showDown = GetRelativeDirectionCreature(notMove, Vector3.back, lastSelectedOoblet);
        bool down = showDown != null && showDown != lastSelectedOoblet;

        //sort the appropriate direction icons
        if (selectionArrows != null)
        {
            selectionArrows.Find("left").gameObject.SetActive(left);
            selectionArrows.Find("right").gameObject.SetActive(right);
            selectionArrows.Find("forward").gameObject.SetActive(up);
            selectionArrows.Find("back").gameObject.SetActive(down);

        }

        UI_BattleOobletSelector.instance.StateChanged();
    }

    IEnumerator DestroyWhenZero(Transform ring)
    {
        while(ring.localScale.x > .01f)
        {
            yield return null;
        }
        Destroy(ring.gameObject);
    }

    #endregion



	#endregion "initiate battle"

	public BattleData BD()
	{
		return battleData;
	}

	#region "battle"

	/// <summary>
	/// Opens play once everyone is in the arena: spectators start, the game enters its battle
	/// state, the player walks to the layout's playerPoint, both battle panels are created and the
	/// teams are formed. The coroutine then runs up to its first yield before the rings are built.
	/// </summary>
	public void BeginBattle()
	{
        BattleSpectatorSystem.I().Go();
        
		GameManager.I().TransitionState(GameManager.GameState.battle);

        PlayerStandAtPoint();

        UIManager.I().GetPanel<UI_BattleOobletButtons>();
        UIManager.I().GetPanel<UI_BattleOobletSelector>();

        BattleHandler_NewStuff.FormTeams();

        StartCoroutine(BeginBattleCoroutine());

        CreateBattleRings();

    }

    /// <summary>
    /// Waits up to 30 s for every creature and the player to reach their points, restricts raycasts
    /// to creatures, pauses 1 s, fires the battle-began accessory hooks and enters the player's
    /// first turn. It then stays alive until the battle ends, only to restore default raycasting.
    /// </summary>
    IEnumerator BeginBattleCoroutine()
    {

        float timeout = Time.time + 30;
        CameraLerp.instance.SwitchState("pre-pre-battle_npc");
		CameraLerp.instance.InstantSnapToState();
        yield return null;
        // The timeout keeps the battle from stalling if some creature never reports it has reached
        // its point.
        while (!AllPiecesInPlace() && Time.time < timeout)
        {
            yield return null;
        }

        InputController.I().RaycastCreaturesOnly();

        yield return new WaitForSeconds(1);


        Accessories_BattleBegan();

        TransitionState(BattleState.playerBeginTurn);

        while (!battleHasEnded)
        {
            yield return null;
        }

        InputController.I().RaycastDefault();

    }

    /// <summary>
    /// Cancel action: from any of the three targeting states it returns to card choice; in other
    /// states it does nothing.
    /// </summary>
    public void BackState()
    {
        
        if(battleState_new == BattleState.playerConfirmTarget || battleState_new == BattleState.playerConfirmMove || battleState_new == BattleState.playerChooseTarget)
        {
            TransitionState(BattleState.playerChooseMove);
        }
    }

	#region "state changes"

    /// <summary>
    /// Scales a battleTiming table entry by .5 × .83333, about .4167. For example, an entry of 2.4
    /// gives roughly 1.0 s.
    /// </summary>
    public float Timing(int index)
    {
        return BattleLibrary.Get().battleTiming[index] * .5f * .83333f;
    }

    IEnumerator PlayerChooseTargetRoutine()
    {
        Transform here = chosenMove_new.owner.transform;
        yield return new WaitForSeconds(Timing(0));
        CameraLerp.instance.SwitchState("Battle_ChooseTarget2");
    }

    /// <summary>
    /// Creates the shared scratch target on first use.
    /// </summary>
    Transform CT()
    {
        if(movingCameraTarget == null)
        {
            movingCameraTarget = new GameObject().transform;
            movingCameraTarget.gameObject.name = "movingCameraTarget";
        }
        return movingCameraTarget;
    }

    /// <summary>
    /// Averages the creatures' stand point positions and forward vectors, then sets the shared
    /// target there looking along the mean forward. For example, stand points at x = 0 and x = 4
    /// give x = 2. An empty list divides by zero and yields NaN components.
    /// </summary>
    public Transform CentreOfCreatureTargets(List<BattleOoblet> creatures)
    {
        Vector3 sumTotal = Vector3.zero;
        Vector3 avgForward = Vector3.zero;
        for (int i = 0; i < creatures.Count;i++)
        {
            sumTotal +=creatures[i].StandPoint().position;
            avgForward += creatures[i].StandPoint().forward;
        }
        sumTotal.x /= creatures.Count;
        sumTotal.y /= creatures.Count;
        sumTotal.z /= creatures.Count;

        avgForward.x /= creatures.Count;
        avgForward.y /= creatures.Count;
        avgForward.z /= creatures.Count;

        CT().position = sumTotal;
        CT().LookAt(sumTotal + avgForward);
        return CT();
    }

    /// <summary>
    /// Same averaging as CentreOfCreatureTargets, but it uses the creatures' current transforms
    /// instead of their stand points.
    /// </summary>
    public Transform CentreOfCreatures(List<BattleOoblet> creatures)
    {
        Vector3 sumTotal = Vector3.zero;
        Vector3 avgForward = Vector3.zero;
        for (int i = 0; i < creatures.Count; i++)
        {
            sumTotal += creatures[i].transform.position;
            avgForward += creatures[i].transform.forward;
        }
        sumTotal.x /= creatures.Count;
        sumTotal.y /= creatures.Count;
        sumTotal.z /= creatures.Count;

        avgForward.x /= creatures.Count;
        avgForward.y /= creatures.Count;
        avgForward.z /= creatures.Count;

        CT().position = sumTotal;
        CT().LookAt(sumTotal + avgForward);
        return CT();
    }

    public Transform CentreOfAppropriateTargets()
	{
        return CentreOfCreatures(chosenMove_new.appropriateTargets);
    }

    /// <summary>
    /// Only the two confirm states advance to playerPerformMove; in any other state the call is
    /// ignored.
    /// </summary>
    public void ConfirmOobletSelected()
    {
        if (battleState_new == BattleState.playerConfirmTarget || battleState_new == BattleState.playerConfirmMove)
        {
            TransitionState(BattleState.playerPerformMove);
            return;
        }
    }

    /// <summary>
    /// Win celebration: it closes the battle UI, spawns two confetti effects at the arena centre,
    /// plays the confetti sequence and runs four passes over every non-enemy creature, petting each
    /// with a .25 s gap. For example, three player creatures give 12 pettings over about 3 s.
    /// </summary>
    public IEnumerator ConfettiRoutine()
    {
		CloseAllBattleUI();

        Vector3 arenaCentre = GameObject.Find("battleArena_centre").transform.position;
        Instantiate(DataLibrary.Get().battleWinConfetti, arenaCentre, Quaternion.identity);
		Instantiate(DataLibrary.Get().battleWinConfettiLoop, arenaCentre + Vector3.up * 3, Quaternion.identity);
		AudioManager.I().PlaySequence(AudioLibrary.Get().confettiSequence);

		Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[4]);

		for (int i = 0; i < 4; i++)
		{
			foreach (BattleableOoblet b in BD().involvedOoblets)
			{
				if (b.team != 1)
				{
					b.oob.OC().PlayPetting();
                    AudioManager.I().MobletJibberish(true);
					yield return new WaitForSeconds(.25f);
				}
			}
		}
    }

    /// <summary>
    /// Starts the XP panel for one creature and holds until its earn routine finishes, so callers
    /// show creatures one at a time.
    /// </summary>
    IEnumerator ApplyCreatureXP(OobletStats oob, int xp)
    {
        UIManager.I().GetPanel<UI_OobletEarnXP>().EarnXP(oob, xp);
        while (UI_OobletEarnXP.earnRoutineInProgress)
            yield return null;

    }

    void HighlightAppropriateTargets()
    {
        foreach (BattleOoblet b in chosenMove_new.appropriateTargets)
        {
            b.AmAppropriateTarget(true);
        }
    }

    /// <summary>
    /// Clears the flag on every living creature, not just on the last move's targets; EndState
    /// calls it when leaving playerPerformMove.
    /// </summary>
    void ClearAppropriateTargets()
    {
        foreach (BattleOoblet b in AllLivingOoblets())
        {
            b.AmAppropriateTarget(false);
        }
    }

    /// <summary>
    /// Refreshes both round fields from the turn counter. For example, currentTurnID 19 gives 9
    /// rounds so far and 0 remaining.
    /// </summary>
    int RoundsRemaining()
    {
        roundsSoFar = currentTurnID/2;
        roundsRemaining = maxRounds - roundsSoFar;
        return roundsRemaining;
    }

    /// <summary>
    /// Returns 1 for an enemy win, 0 for a player win and -1 while play continues. The enemy is
    /// checked first, so if both sides reach the target the enemy wins. From turn 19 on, the player
    /// must lead strictly: a 30–30 tie returns 1.
    /// </summary>
    int WhoHasWon()
    {

        if(enemyTeam.teamPoints >= PointsTarget())
        {
            Debug.Log("who called me?");
            return 1;
        }
        
        if (playerTeam.teamPoints >= PointsTarget())
        {
            Debug.Log("who called me?");
            return 0;
        }
        

        if (currentTurnID >= 19)
        {
            if(playerTeam.teamPoints > enemyTeam.teamPoints)
            {
                Debug.Log("who called me?");
                return 0;
            }
            else
            {
                Debug.Log("who called me?");
                return 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// 20 points plus 5 per participant for one to four creatures; any other count, including 0,
    /// falls to 40. For example, 3 creatures need 30.
    /// </summary>
    public int PointsTarget()
    {
        switch (participantsNumber)
        {
            case 1:
                return 20;
            case 2:
                return 25;
            case 3:
                return 30;
            case 4:
                return 35;
            default:
                return 40;
        }
    }

    /// <summary>
    /// Restores the world after the fade-out: the player's idle, revived NPC creatures, the arena
    /// destroyed, each creature's size reset and its effects ended, team effects cleared, the
    /// global darkener amount set back to 1 and duplicate NPCs removed.
    /// </summary>
    void EndBattleCleanup()
    {
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[0]);

        BD().ReviveNPCOoblets();

        if (arena != null)
        {
            Destroy(arena);
        }
        foreach(BattleableOoblet b in BD().involvedOoblets)
        {
            BattleOoblet bo = b.BattleOoblet();
            bo.ScaleToAppropriateSize(1);
            ClearEffects(bo.effects, bo);
        }

        ClearEffects_Team(playerTeam);
        ClearEffects_Team(enemyTeam);

        Shader.SetGlobalFloat("toonLit_darkenerAmt", 1);

        DestroyDuplicateNPCs();
    }

    /// <summary>
    /// Walks NPCName by casting each index below its name count, and destroys any duplicate
    /// recorded in that NPC's status.
    /// </summary>
    void DestroyDuplicateNPCs()
    {
        for (int i = 0; i < System.Enum.GetNames(typeof(NPCName)).Length; i++)
        {
            NPCName npc = (NPCName)i;
                if (NPCStatus.Get(npc) != null && NPCStatus.Get(npc).duplicateNpcInScene != null)
                    Destroy(NPCStatus.Get(npc).duplicateNpcInScene.gameObject);
            
        }
    }

    /// <summary>
    /// A null effect array means there is nothing to end; otherwise each effect's End is called for
    /// the creature.
    /// </summary>
    void ClearEffects(BattleEffect[] effects, BattleOoblet who)
    {
        if(effects == null)
        {
            return;
        }
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].End(who);
        }
    }

    /// <summary>
    /// Drops the team-wide effects and lets the team recompute what it derives from them.
    /// </summary>
    void ClearEffects_Team(BattleTeam team)
    {
        team.teamEffects = null;
        team.RefreshEffects();
    }

    /// <summary>
    /// True when a cutscene was flagged or the battle type is npc or tournament. EndBattle then
    /// leaves the game state for the follow-up to change.
    /// </summary>
    bool CutsceneOrDialogueWillHappenAfterBattle()
    {
        if(cutsceneWillHappenAfterBattle)
            return true;
        if (BD().plan.battleType == BattlePlan.BattleType.npc || BD().plan.battleType == BattlePlan.BattleType.tournament)
            return true;
        return false;
    }

    /// <summary>
    /// Closes the battle. Each step sits in its own try block that logs a numbered tag, so one
    /// failing subsystem does not stop the later ones from restoring the world. The player's win or
    /// loss is read from playerWonLastBattle, set earlier by the won or lost routine. The handler
    /// destroys itself as the last step.
    /// </summary>
    IEnumerator EndBattle()
	{
        try
        {

            GameManager.I().normalTimeScale = 1;
            currentlyInBattle = false;
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 0", e);
        }
        
        // After the fade coroutine returns, it keeps polling until the screen reports fully black
        // before moving anything.
        yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(1f,1,FadeInFadeOut.fademode.circle));
		while(!FadeInFadeOut.TotallyBlack())
        {
            yield return null;
        }

        try
        {
            BattleSpectatorSystem.I().End();
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 1", e);
        }

        try
        {
		    EndBattleCleanup();
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 2", e);
        }

        try
        {
            BD().ReturnEveryoneToScenePositions(OobletManager.I().playerWonLastBattle);
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 3", e);
        }

        try
        {
            WorldEventChain.ReturnedFromBattle(OobletManager.I().playerWonLastBattle);
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 4", e);
        }

        try
        {
            CameraLerp.instance.DefaultState();
            CameraLerp.instance.ChangeTarget(Player.instance.transform);
            CameraLerp.instance.InstantSnapToState();
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 5", e);
        }

        try
        {
            if (BD().plan.battleType == BattlePlan.BattleType.tournament)
            {
                // If no TournamentInteractor is in the scene, the call throws and the catch logs
                // step 6.
                FindObjectOfType<TournamentInteractor>().BattleEnded(BD().plan.npcName, OobletManager.I().playerWonLastBattle, BD().plan.tournamentStage);
            }
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 6", e);
        }

        yield return new WaitForSeconds(.5f);

        try
        {
            MusicManager.I().TransitionToThisMusic(AudioLibrary.Get().GetAmbienceFor(GameManager.I().WhatSceneAreWeIn()).RandomMusicBecauseSceneChanged(), 1f, 2f, .5f); //no delays
        }
        catch (System.Exception e)
        {
            DebugGUI.OobletsException("post-battle 7", e);
        }

		// Fades back in before updating statistics, the game state and the post-battle dialogue.
		yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(.5f,0,FadeInFadeOut.fademode.circle));



        try
        {
            Stats.Statistics.I().BattleEnded(BD().plan.battleType, OobletManager.I().playerWonLastBattle);
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 8", e);
        }

        try
        {
            if (!CutsceneOrDialogueWillHappenAfterBattle())
            {
                GameManager.I().TransitionState(GameManager.GameState.normal);
            }
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 9", e);
        }

        try
        {
            if (BD().plan.battleType == BattlePlan.BattleType.npc)
            {
                DialogueHandler.I().PostBattleDialogue(BD().plan.npcName, OobletManager.I().playerWonLastBattle);
            }
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 10", e);
        }

        try
        {
            CloseAllBattleUI();
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 11", e);
        }

        try
        {
            // Each follower is taken out of spectator mode back into following and told the battle
            // ended, with the player as reference.
            foreach (PlayerOoblet oob in OobletManager.I().GetCurrentFollowBabies()) oob.OC().BecomeFollowBaby().ReturnedFromBattle(Player.instance);
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 12", e);
        }

        try
        {
            AttackOobletSpawner.ReturnedFromBattle();
        }catch(System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 13", e);
        }

        try
        {
            Tournament.ReturnedFromBattle(BD().plan.battleType, OobletManager.I().playerWonLastBattle);
        }
        catch (System.Exception e)
        {

            DebugGUI.OobletsException("post-battle 14", e);
        }

        // The static instance still points at the destroyed object, which Unity treats as false,
        // so the next I() call finds or creates a new handler.
        Destroy(gameObject);
	}


    /// <summary>
    /// Closes the three battle panels that are open or instanced; the win, loss and confetti paths
    /// all call it.
    /// </summary>
    void CloseAllBattleUI()
    {
        UI_BattleOobletButtons.CloseIfOpen();
        UI_BattleShowHand.CloseIfInstanced();
        UI_BattleOobletSelector.CloseIfOpen();
    }


    /// <summary>
    /// Releases the disco light focus after a move finishes; only runs when the move was not the
    /// first of a doubled pair.
    /// </summary>
    void LightScene(BattleOoblet[] oobs)
    {
        DiscoLightSystem.BattleArena().FocusOnNothing();

    }

    void LightScene(BattleOoblet performer)
    {
    }

    /// <summary>
    /// Focuses the arena's disco lights on the move's performers; it does nothing when the arena
    /// has no light system.
    /// </summary>
    public void DarkScene(BattleOoblet[] oobs)
    {
        if(DiscoLightSystem.BattleArena() != null)
        DiscoLightSystem.BattleArena().FocusOnThese(oobs);
    }

    public void DarkScene(BattleOoblet performer)
    {
    }

    /// <summary>
    /// Checks whether the performing team holds a movePlayedTwice modification for this move id,
    /// logs the answer, counts the move on every participant and starts the single or doubled
    /// performance coroutine.
    /// </summary>
    void CompleteMove(int moveID)
    {
        bool performTwice = BattleTeam.Get(chosenMove_new.team)
            .GetModificationCount_Move(BattleTeam.Modification.movePlayedTwice, moveID) >= 1;


        // Builds a coloured log fragment; for example, true becomes <color=green>True</color>.
        string addOnText = "<color=cool>[bool]</color>";
        addOnText = addOnText.Replace("cool", performTwice ? "green" : "red");

        addOnText = addOnText.Replace("[bool]", performTwice.ToString());

        Debug.Log("<color=yellow>PERFORM TWICE?:TRUEFALSE</color>".Replace("TRUEFALSE", addOnText));
        Debug.Log(moveID.ToString());

		for (int i = 0; i < chosenMove_new.participants.Count; i++)
		{
			chosenMove_new.participants[i].movesPerformed++;
		}

        if (performTwice)
        {
            StartCoroutine(CompleteMove_Success_Twice(chosenMove_new));
        }
        else
        {
            StartCoroutine(CompleteMove_Success(chosenMove_new));
        }
    }

    public void PlayTextEffect(BattleOoblet src)
    {
    }

    /// <summary>
    /// Resolves a finished multi-turn move: it animates the owner together with the busy effect's
    /// additional participants, without walking them into position, then applies every action of
    /// the move's level through the busy effect.
    /// </summary>
    IEnumerator EndMultiturnMove(MoveInBattle src, bool isClone, BattleOoblet ooblet, BattleEffect busyeffect)
    {
        if (!isClone) //is clone is for if something in a uri has decided to apply a move twice in sucessesion.
        {
            List<BattleOoblet> participants = new List<BattleOoblet>();

            participants.Add(ooblet);

            // A null list of additional participants counts as zero extra creatures.
            for(int i = 0; i < (busyeffect.additionalParticipants == null ? 0 : busyeffect.additionalParticipants.Count); i++)
            {
                participants.Add(busyeffect.additionalParticipants[i]);
            }

            yield return StartCoroutine(AnimateParticipants(participants.ToArray(), src, true));


            BattleMove_New.BattleMoveLevel level = src.move.GetLvl(src.level);
            for (int i = 0; i < level.actions.Length; i++)
            {
                BattleMove_New.ApplyMoveDoToTargets(level.actions[i], src, busyeffect);
            }
        }
    }

    /// <summary>
    /// Walks each participant to its stand position one after another, unless skipped, then waits
    /// Timing(6), plays the move's audio, animates every participant with particles and waits for
    /// the move's duration. Only the first participant gets true as the second argument to
    /// AnimateMove.
    /// </summary>
    IEnumerator AnimateParticipants(BattleOoblet[] participants, MoveInBattle move, bool skipMoveToPosition = false)
    {
        for (int i = 0; i < participants.Length; i++)
        {
            if (!skipMoveToPosition)
            {
                yield return StartCoroutine(participants[i].MoveToStandPosition(move));
            }
            
        }
        

        yield return new WaitForSeconds(Timing(6));


        AudioManager.I().PlaySequence(move.move.audio);
        for (int i = 0; i < participants.Length; i++)
        {
            BattleOoblet creature = participants[i];
            creature.AnimateMove(move.move, i == 0);

            PlayTextEffect(creature);

            BattleVisualsHelper.I().PlayParticles(creature.transform, creature.transform, move.move.performer_particles);
        }

        yield return new WaitForSeconds(move.move.moveDuration);
    }

    /// <summary>
    /// The first run passes true, so it animates and applies the move without advancing state. The
    /// second run is started without waiting, and its ending changes the state and counts the move
    /// for the team.
    /// </summary>
    IEnumerator CompleteMove_Success_Twice(MoveInBattle move)
    {
        yield return StartCoroutine(CompleteMove_Success(move, true));
        StartCoroutine(CompleteMove_Success(move, false));
    }

    /// <summary>
    /// Performs one application of a move. The order is: darken onto the performers, hide the
    /// creature buttons during animation, send stand-near performers back, wait Timing(7), target
    /// particles, spectator reactions, ApplyMove, EndMove on each participant, a wait, and
    /// resolution of this team's expired multi-turn moves.
    /// </summary>
    IEnumerator CompleteMove_Success(MoveInBattle move, bool playedTwice = false)
    {
        BattleOoblet[] participants = move.participants.ToArray();

        DarkScene(participants);

        // The team is read once here and used for spectators, multi-turn resolution and the final
        // transition.
        int team = move.team;
        UIManager.I().GetPanel<UI_BattleOobletButtons>().hideAll_cuzCutscene = true;
        yield return StartCoroutine(AnimateParticipants(participants, move));


        foreach (BattleOoblet participant in participants)
        {
            if (move.move.RequiresStandNear())
            {
                StartCoroutine(participant.ReturnToPosition());
            }

        }

        UIManager.I().GetPanel<UI_BattleOobletButtons>().hideAll_cuzCutscene = false;

        yield return new WaitForSeconds(Timing(7));

        AnimateTargets(move);

		BattleSpectatorSystem.SpectatorsReact(move.move, team);

        move.ApplyMove();


        foreach (BattleOoblet participant in participants)
        {
            participant.EndMove();
        }

		yield return new WaitForSeconds(Timing(8));

        yield return StartCoroutine(EndAllMultiTurnsIfApplicable(BattleTeam.Get(team)));


        // Only the final run of a move removes dead creatures, chooses the next state, restores
        // lighting and counts the move on the team, so a doubled move counts once.
        if (!playedTwice)
        { 
			BD().FleeDeadOoblets();

			EndMoveTransitionState(team);

			LightScene(participants);

			BattleTeam movesGetter = (team == 0 ? playerTeam : enemyTeam);
			movesGetter.movesPerformed++;
		}

    }

    /// <summary>
    /// Plays the move's target particles on the first performing participant only, and does nothing
    /// when no participant can perform.
    /// </summary>
    void AnimateTargets(MoveInBattle move)
    {
        List<BattleOoblet> participants = GetPerformingParticipants(move.move, move.team, move.owner);

        if (participants == null || participants.Count == 0)
            return;

        BattleVisualsHelper.I().PlayParticles(
            participants[0].transform,
            participants[0].transform,
            move.move.target_particles);
    }

    /// <summary>
    /// Lists who a move may target, relative to the acting team; for example, anyBusyOpponent with
    /// team 0 scans team 1's living members. A null move gives an empty list, a target type with no
    /// case here gives null, and several cases hand back the team's LivingMembers result directly.
    /// </summary>
    public List<BattleOoblet> GetAppropriateTargets(BattleMove_New move, int team, BattleOoblet owner)
    {
        if (move == null)
        {
            return new List<BattleOoblet>();
        }
        List<BattleOoblet> apropriateTargets;
        switch (move.targetType)
        {
            case BattleMove_New.TargetType.moot: return new List<BattleOoblet>();

            case BattleMove_New.TargetType.legacy_entireEnemyTeam:
                return team == 0 ? enemyTeam.LivingMembers() : playerTeam.LivingMembers();
            case BattleMove_New.TargetType.anyOpponent:
                return team == 0 ? enemyTeam.LivingMembers() : playerTeam.LivingMembers();
            case BattleMove_New.TargetType.legacy_self:
                apropriateTargets = new List<BattleOoblet>();
                apropriateTargets.Add(owner);

                return apropriateTargets;
            case BattleMove_New.TargetType.legacy_entireAlliedTeam:
                return team == 0 ? playerTeam.LivingMembers() : enemyTeam.LivingMembers();

            case BattleMove_New.TargetType.anyAlly:
                return team == 0 ? playerTeam.LivingMembers() : enemyTeam.LivingMembers();
            case BattleMove_New.TargetType.anyAlly_notOwner:
                apropriateTargets = team == 0 ? playerTeam.LivingMembers() : enemyTeam.LivingMembers();
                // Removes the owner from the returned list; the owner is assumed to be on the
                // acting team, since that is the list it is taken from.
                apropriateTargets.Remove(owner);

                return apropriateTargets;

            case BattleMove_New.TargetType.anyAlly_stunned:
                apropriateTargets = new List<BattleOoblet>();
                foreach (BattleOoblet o in BattleTeam.Get(team).LivingMembers())
                {
                    if (o.IsStunned())
                        apropriateTargets.Add(o);
                }

                return apropriateTargets; 

            case BattleMove_New.TargetType.anyBusyAlly:
                apropriateTargets = new List<BattleOoblet>();
                foreach (BattleOoblet o in BattleTeam.Get(team).LivingMembers())
                {
                    if (o.IsBusy())
                        apropriateTargets.Add(o);
                }

                apropriateTargets.Remove(owner);

                return apropriateTargets;

            case BattleMove_New.TargetType.anyBusyOpponent:
                apropriateTargets = new List<BattleOoblet>();

                int opp = team == 0 ? 1 : 0;

                foreach (BattleOoblet o in BattleTeam.Get(opp).LivingMembers())
                {
                    if (o.IsBusy())
                        apropriateTargets.Add(o);
                }
                return apropriateTargets;
        }
        return null;
    }

    /// <summary>
    /// target animates on the move's owner only. enemyTeam and the default case both resolve to the
    /// side opposing move.team: for team 0 both give the enemy team.
    /// </summary>
    public List<BattleOoblet> GetRecievingParticipants(MoveInBattle move)
    {
        switch (move.move.targetAnimationOn)
        {
            case BattleMove_New.TargetAnimationOn.target: return HelperMonkey.ArrayToList(new BattleOoblet[] { move.owner });
            case BattleMove_New.TargetAnimationOn.enemyTeam: return move.team == 0 ? enemyTeam.LivingMembers() : playerTeam.LivingMembers();
            default: return move.team == 1? playerTeam.LivingMembers() : enemyTeam.LivingMembers();
        }
    }

	/// <summary>
	/// A solo move is performed by the owner alone, or by nobody (null) while the owner is busy or
	/// stunned. A group move uses the acting team's LivingMembers(true, true). Other participant
	/// types return null.
	/// </summary>
	public List<BattleOoblet> GetPerformingParticipants(BattleMove_New move, int team, BattleOoblet owner)
    {
        switch (move.participantType)
        {
            case BattleMove_New.ParticipantType.solo:
                return owner.IsBusy() || owner.IsStunned() ? null : HelperMonkey.ArrayToList(new BattleOoblet[] { owner });
            case BattleMove_New.ParticipantType.group:
                return team == 0 ? playerTeam.LivingMembers(true, true) : enemyTeam.LivingMembers(true, true);
        }
        return null;
    }


    /// <summary>
    /// Fills the chosen move's valid targets and performers; runs on entering playerChooseTarget
    /// and again on entering playerConfirmTarget.
    /// </summary>
    public void CollectInvolvedOoblets()
    {
        BattleMove_New move = chosenMove_new.move;
        BattleOoblet owner = chosenMove_new.owner;
		chosenMove_new.appropriateTargets = GetAppropriateTargets(move, chosenMove_new.team, owner);
        chosenMove_new.participants = GetPerformingParticipants(move, chosenMove_new.team, owner);
    }

    public void CalculateXP()
    {
        BD().CalculateXP();
    }

	#endregion "new moves and animation"

	#region "public interface"

	/// <summary>
	/// Chnage gamestate.
	/// </summary>
	public void SkipMove(int team)
	{
		TransitionState(team == 0? BattleState.playerEndTurn : BattleState.opponentEndTurn);
	}
    /// <summary>
    /// Leaving counts as a loss and runs the full lost-battle routine; the flee confirmation dialog
    /// calls it.
    /// </summary>
    public void FleeBattle()
    {
        TransitionState(BattleState.lostBattle);
    }
    /// <summary>
    /// Called when the flee dialog is cancelled, and returns the player to choosing a card.
    /// </summary>
    public void ReturnToBattle()
    {
        TransitionState(BattleState.playerChooseMove);
    }
    #endregion (public interface)

    /// <summary>
    /// False while any involved creature or the player is still moving to its position.
    /// </summary>
    bool AllPiecesInPlace()
    {

        foreach (BattleableOoblet o in BD().involvedOoblets)
        {
            if (!o.BattleOoblet().AtPoint()) return false;
        }
        if (!Player.instance.ReachedTarget()) return false;
        return true;
    }

    /// <summary>
    /// Sends the player along a path to the layout's playerPoint, ending facing that hook's forward
    /// direction.
    /// </summary>
    void PlayerStandAtPoint()
    {
        Transform playerHook = LayoutGroup().Find("playerPoint");
        Vector3 position = playerHook.transform.position;
        Vector3 lookPoint = position + playerHook.forward;
        Player.instance.SetPathTargetWithFixedOrientation(position, lookPoint);
    }
	#endregion (public)

	#region choose target
	/// <summary>
	/// Ignores null. It refreshes the direction arrows only when the selection really changes, but
	/// always sets the move's final target and points the camera at it.
	/// </summary>
	void SelectPlayerTarget(BattleOoblet ooblet)
	{
        if (ooblet == null) return;

        bool selectedOobletChanged = ooblet != lastSelectedOoblet;
        lastSelectedOoblet = ooblet;

        if (selectedOobletChanged)
        {
            SelectedOobletChanged();
        }

		chosenMove_new.finalTarget = ooblet;

        CameraLerp.instance.ChangeTarget(chosenMove_new.finalTarget.transform);

		
	}

    /// <summary>
    /// Only while choosing a card does this return the selected card's owner; at all other times,
    /// or with no card selected, it returns null.
    /// </summary>
    public BattleOoblet PlayerIsCurrentlyLookingAt()
    {
        if(battleState_new == BattleState.playerChooseMove)
        {
            if (BattleCardInHand.selectedCard == null) return null;
            return BattleCardInHand.selectedCard.move.owner;
        }
        return null;
    }
    #endregion


    LineRenderer lineRenderer;
    public Vector3 helpOffset;
    public Gradient gradient;
    /// <summary>
    /// Runs every frame. With no pair, or with a creature linked to itself, it destroys the line.
    /// Otherwise it creates the line if needed and samples 100 points from just in front of the
    /// source stand point toward the target's, with t from 0 to .99 so the last point stops short
    /// of the target. Each point gets helpOffset and a height from battleLineOffset; for example, i
    /// = 50 sits at the midpoint raised by the curve's value at .5.
    /// </summary>
    void Lines()
    {
        if(lineFrom == null || lineTo == null || lineFrom == lineTo)
        {
            if (lineRenderer != null)
            {
                Destroy(lineRenderer.gameObject);
            }
            return;
        }

        if(lineRenderer == null)
        {
            lineRenderer = Instantiate(BattleLibrary.Get().linePrefab).GetComponent<LineRenderer>();
        }

        Vector3 a = lineFrom.StandPoint().position + (lineFrom.StandPoint().forward * .5f);
        Vector3 b = lineTo.StandPoint().position + (lineTo.StandPoint().forward * .5f);

        Vector3[] positions = new Vector3[100];
        for (int i = 0; i < 100; i++)
        {
            float t = .01f * i;
            positions[i] = Vector3.Lerp(a + helpOffset, b + helpOffset, t);
            float y = BattleLibrary.Get().battleLineOffset.Evaluate(t);
            positions[i].y += y;
        }
        lineRenderer.positionCount = 100;
        // A null gradient falls back to a default one.
        lineRenderer.colorGradient = gradient == null? new Gradient() : gradient;
        lineRenderer.SetPositions(positions);

    }
    
	/// <summary>
	/// Per-frame driver: the line, the rings, the shader darkener, and then the input of the
	/// confirm states.
	/// </summary>
	void Update()
    {
        Lines();

        BattleRings();

        // Phase in [0, 1) of the darkener cycle: unscaled time × (BPM / 120) × multiplier, mod 1.
        // For example, at 120 BPM with a multiplier of 1 it loops once per real second, unaffected
        // by time scale.
        float time = Time.unscaledTime * (MusicManager.I().currentBPM/120) * GraphicsLibrary.Get().darkBattleTimingMultiplier % 1;
        Color shade = GraphicsLibrary.Get().test.Evaluate(time);
        shaderColor = shade;
        colorAmt = shade.a;
        Shader.SetGlobalColor("toonLit_darkener", shaderColor);
        Shader.SetGlobalFloat("toonLit_darkenerAmt", colorAmt);

        // In the multi-target confirm state, the confirm button performs the move straight away;
        // the return skips the rest of this frame.
        if (battleState_new == BattleState.playerConfirmMove && InputController.I().ConfirmButton())
        {
            TransitionState(BattleState.playerPerformMove);
            return;
        }

        // The targeting line exists only while a single target is being confirmed; any other state
        // clears it.
        if (battleState_new != BattleState.playerConfirmTarget)
        {
            DrawLine(null,null);
        }

        if (battleState_new == BattleState.playerConfirmTarget)
        {
            if (InputController.I().ConfirmButton())
            {
                ConfirmOobletSelected();
            }

            DrawLine(chosenMove_new.owner,chosenMove_new.finalTarget);

            // Each pressed direction moves the selection to the nearest valid target that way.
            // When there is none, the current target comes back and SelectPlayerTarget sees no
            // change.
            if (RepeatInput.I().down.now)
            {
                SelectPlayerTarget(GetRelativeDirectionCreature(true,Vector3.back, chosenMove_new.finalTarget));
            }
            if (RepeatInput.I().up.now)
            {
                SelectPlayerTarget(GetRelativeDirectionCreature(true, Vector3.forward, chosenMove_new.finalTarget));
            }
            if (RepeatInput.I().right.now)
            {
                SelectPlayerTarget(GetRelativeDirectionCreature(true, Vector3.right, chosenMove_new.finalTarget));
            }
            if (RepeatInput.I().left.now)
            {
                SelectPlayerTarget(GetRelativeDirectionCreature(true, Vector3.left, chosenMove_new.finalTarget));
            }
           

        }
	}

    BattleOoblet lineFrom, lineTo;
    /// <summary>
    /// A repeat of the same pair returns early, so the gradient is fetched only when the pair
    /// changes. The gradient is chosen from both creatures' team and team index.
    /// </summary>
    public void DrawLine(BattleOoblet from, BattleOoblet to)
    {
        if(lineFrom == from && lineTo == to)
        {
            return;
        }
        lineFrom = from;
        lineTo = to;

        if (from != null && to != null)
        {
            gradient = BattleLibrary.Get().GetGradient(from.team,from.teamIndex,to.team,to.teamIndex);
        }
    }

    /// <summary>
    /// Static click hook; clicks arriving with no handler are ignored.
    /// </summary>
    public static void OobletWasClickedOn(OobletController oob)
    {
        if (instance == null)
            return;
        instance.OobWasClickedOn(oob);
    }

    /// <summary>
    /// Maps the clicked controller to the living battle creature that owns it, so clicks on dead or
    /// uninvolved creatures do nothing.
    /// </summary>
    public void OobWasClickedOn(OobletController oob)
    {
        Debug.Log("oob clicked on");
        foreach(BattleOoblet bo in AllLivingOoblets())
        {
            if(bo.OC() == oob)
            {
                OobWasClickedOn(bo);
                return;
            }
        }
    }

    /// <summary>
    /// Clicks act only on valid targets. In playerChooseTarget, the transition runs first and
    /// preselects the first target, and SelectPlayerTarget then replaces it with the clicked
    /// creature; when the new state is playerConfirmTarget, the second check selects the same
    /// creature again. In playerConfirmTarget the click just changes the selection.
    /// </summary>
    public void OobWasClickedOn(BattleOoblet oob)
    {
        Debug.Log("clicked on " + oob.Stats().oobletType.species.ToString());

        if(battleState_new == BattleState.playerChooseTarget && chosenMove_new.appropriateTargets.Contains(oob))
        {
            TransitionState(BattleState.playerConfirmTarget);
            SelectPlayerTarget(oob);

        }

        if (battleState_new == BattleState.playerConfirmTarget && chosenMove_new.appropriateTargets.Contains(oob))
        {
            SelectPlayerTarget(oob);
        }

    }

    /// <summary>
    /// Builds a new list each call, player members first and then enemy members.
    /// </summary>
    public List<BattleOoblet> AllLivingOoblets()
    {
        List<BattleOoblet> allLivingOoblets = new List<BattleOoblet>();
        foreach (BattleOoblet o in playerTeam.LivingMembers())
        {
            allLivingOoblets.Add(o);
        }
        foreach (BattleOoblet o in enemyTeam.LivingMembers())
        {
            allLivingOoblets.Add(o);
        }
        return allLivingOoblets;
    }

    /// <summary>
    /// Finds the nearest creature lying in one of the four screen directions from relative. Offsets
    /// are flattened, turned into the camera's yaw frame and rounded per axis. For example, a
    /// creature 20° right of straight ahead gives x = .34 and z = .94, rounding to forward.
    /// Near-diagonal offsets round to both axes and match no direction. With no match it returns
    /// relative itself.
    /// </summary>
    BattleOoblet GetRelativeDirectionCreature(bool appropriateTargetsOnly, Vector3 direction, BattleOoblet relative)
    {
        List<BattleOoblet> dir = new List<BattleOoblet>();

        List<BattleOoblet> allLivingOoblets = AllLivingOoblets();

        for (int i = 0; i < allLivingOoblets.Count; i++)
        {
            if (allLivingOoblets[i] == relative) //if it is the oob you are selecting, it cant be the one you select next
                continue;

            if (!appropriateTargetsOnly || chosenMove_new.appropriateTargets.Contains(allLivingOoblets[i]))
            {
                Vector3 dirTo = allLivingOoblets[i].transform.position - relative.transform.position;
                dirTo.y = 0;
                dirTo.Normalize();

                // Turning by the negative camera yaw means right and forward are judged as seen on
                // screen, not in world axes.
                dirTo = Quaternion.Euler(0, -CameraLerp.instance.transform.localEulerAngles.y, 0) * dirTo;

                dirTo.x = (Mathf.Round(dirTo.x));
                dirTo.z = (Mathf.Round(dirTo.z));


                if (dirTo == direction)
                {
                    dir.Add(allLivingOoblets[i]);
                }

            }
        }

        if (dir.Count == 0)
        {
            return relative;
        }

        // Among the matches, the one nearest to relative by straight-line distance is returned.
        float shortest = 100000;
        int closestIndex = -1;

        for (int d = 0; d < dir.Count; d++)
        {
            float dist = Vector3.Distance(relative.transform.position, dir[d].transform.position);
            if (dist < shortest)
            {
                closestIndex = d;
                shortest = dist;
            }
        }

        return dir[closestIndex];
    }

    /// <summary>
    /// True for the three wild battle types, which earn the seed reward after a win.
    /// </summary>
    bool WildBattle()
    {
        return BD().plan.battleType == BattlePlan.BattleType.aggressiveWild
            || BD().plan.battleType == BattlePlan.BattleType.voluntaryWild
            || BD().plan.battleType == BattlePlan.BattleType.specialWild;
    }

    bool TournamentBattle()
    {
        return BD().plan.battleType == BattlePlan.BattleType.tournament;
    }

    /// <summary>
    /// Highlights every valid target, preselects the first via SafeFetch_List (SelectPlayerTarget
    /// ignores a null result) and switches to the single-target camera.
    /// </summary>
    void State_PlayerChooseTarget()
    {
        HighlightAppropriateTargets();
        SelectPlayerTarget(HelperMonkey.SafeFetch_List(0, chosenMove_new.appropriateTargets));
        CameraLerp.instance.SwitchState("Battle_ChooseTarget2");
    }

    /// <summary>
    /// After Timing(13), frames the centre of all valid targets for multi-target confirmation.
    /// </summary>
    IEnumerator State_PlayerConfirmMove()
    {
        yield return new WaitForSeconds(Timing(13));

        CameraLerp.instance.SwitchState("Battle_ShowTargets 1");
        CameraLerp.instance.ChangeTarget(CentreOfAppropriateTargets());


    }

    /// <summary>
    /// Shows two kapow texts a moment apart, with zoom and shake. The losing variant uses the lose
    /// details, waits .7 s instead of .3 s, and skips the second shake.
    /// </summary>
    IEnumerator YouWin_Routine(string msgA = "YOU", string msgB = "WIN!", bool lose = false)
    {
        yield return new WaitForSeconds(1);
        UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition(msgA, GraphicsLibrary.Get().youWinKapow1, lose ? GraphicsLibrary.Get().youLoseKapow1Deets : GraphicsLibrary.Get().youWinKapow1Deets);
        CameraLerp.instance.Zoom(1);
        CameraLerp.instance.Shake(2, 3);

        yield return new WaitForSeconds(lose ? .7f : .3f);
        UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition(msgB, GraphicsLibrary.Get().youWinKapow2,lose? GraphicsLibrary.Get().youLoseKapow2Deets : GraphicsLibrary.Get().youWinKapow2Deets);
        CameraLerp.instance.Zoom(1);
        if(!lose)
            CameraLerp.instance.Shake(2, 3);

    }

    /// <summary>
    /// The win sequence. Confetti and the kapow text run alongside, then each non-enemy creature
    /// with at least 1 XP gets its XP shown in turn. Wild battles then run the seed reward, and
    /// tournaments the tournament reward; only tournamentStage 2 also logs a wonTournament action.
    /// EndBattle starts last.
    /// </summary>
    public IEnumerator State_PlayerWonBattle()
    {
        OobletManager.I().playerWonLastBattle = true;
        battleHasEnded = true;
        yield return new WaitForSeconds(Timing(14));
        StartCoroutine(ConfettiRoutine());

        CameraLerp.instance.SwitchState("Battle_end");
        CameraLerp.instance.ChangeTarget(LayoutGroup().Find("cameraTarget"));
        StartCoroutine(YouWin_Routine("YOU", "WIN!"));
		yield return new WaitForSeconds(Timing(33));


        CameraLerp.instance.SwitchState("Battle_earnxp");
        foreach(BattleableOoblet bo in BD().involvedOoblets)
        {
            if (bo.team != 1)
            {
                if (bo.XPEarned() >= 1)
                {
                    CameraLerp.instance.ChangeTarget(bo.BattleOoblet().transform);
                    yield return StartCoroutine(ApplyCreatureXP(bo.oob, bo.XPEarned()));
                }
            }
        }

        if (WildBattle())
        {
            yield return StartCoroutine(OobletSeedRewardRoutine());
            
        }
        if (TournamentBattle())
        {
            if(BD().plan.tournamentStage == 2)
            {
                Stats.Statistics.I().LogAction(Stats.ActionType.wonTournament, 1);
            }
            yield return StartCoroutine(TournamentRewardRoutine());
        }

        yield return new WaitForSeconds(Timing(30));
        StartCoroutine(EndBattle());
    }

    /// <summary>
    /// Starts the rewarder, polls every frame until it stops, then tells it to end.
    /// </summary>
    IEnumerator OobletSeedRewardRoutine()
    {
        BattleRewarder.I().Go();
        while (BattleRewarder.I().Going())
        {
            yield return null;
        }
        BattleRewarder.I().End();
    }

    IEnumerator TournamentRewardRoutine()
    {
        yield return StartCoroutine(TournamentInteractor.instance.RewardRoutine(BD().plan.tournamentStage));
    }

    IEnumerator SlowForABit_Routine(float duration, float to)
    {
        yield return new WaitForSecondsRealtime(.25f);
        GameManager.I().normalTimeScale = to;
        yield return new WaitForSecondsRealtime(duration);
        GameManager.I().normalTimeScale = 1;
    }

    /// <summary>
    /// Loss sequence: the flags are set first, then the lose text and a music change that depends
    /// on whether any XP was earned, then XP for each non-enemy creature with at least 1 XP, and
    /// finally EndBattle.
    /// </summary>
    IEnumerator State_PlayerLostBattle()
    {
        OobletManager.I().playerWonLastBattle = false;
        battleHasEnded = true;
        yield return new WaitForSeconds(Timing(17));

        

        CameraLerp.instance.SwitchState("Battle_end_Lose");
        CameraLerp.instance.ChangeTarget(GetArena().Find("battleArena_centre"));
        StartCoroutine(YouWin_Routine("you lose...", "", true));
        MusicManager.I().LostBattlePitchAndMusic(2,DidAnyOobletsEarnXP());
		yield return new WaitForSeconds(3);

		foreach (BattleableOoblet bo in BD().involvedOoblets)
		{
			if (bo.team != 1)
			{
				if (bo.XPEarned() >= 1)
				{
                    CameraLerp.instance.SwitchState("Battle_LookAtCreature_slowLerp");
					CameraLerp.instance.ChangeTarget(bo.BattleOoblet().transform);
					yield return StartCoroutine(ApplyCreatureXP(bo.oob, bo.XPEarned()));
				}
			}
		}
		StartCoroutine(EndBattle());
    }

    /// <summary>
    /// True as soon as one non-enemy creature has at least 1 XP earned; the loss music uses it.
    /// </summary>
    bool DidAnyOobletsEarnXP()
    {
        foreach (BattleableOoblet bo in BD().involvedOoblets)
        {
            if (bo.team != 1)
            {
                if (bo.XPEarned() >= 1)
                {
                    
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Starts the move, then refreshes the hand display; PerformanceText returns early for player
    /// moves, so only opponent moves get the banner.
    /// </summary>
    void State_PlayerPerformMove(int moveID)
    {
        CompleteMove(moveID);
        PerformanceText();

        UIManager.I().GetPanel<UI_BattleShowHand>().RefreshHand();
    }

    /// <summary>
    /// Announces opponent moves only. The banner uses the owner's species, or the team name when
    /// the move has no owner, followed by the card display.
    /// </summary>
    void PerformanceText()
    {
        if (chosenMove_new.team == 0) return;
        string name = chosenMove_new.move.visualName;
        BattleOoblet src = chosenMove_new.owner;
        string team = chosenMove_new.GetBattleTeam(false).TeamName();

        string speciesName = src == null? team : src.Stats().oobletType.species.ToString();
        speciesName += " performs";

        UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition(speciesName, BattleLibrary.Get().performerKapow, BattleLibrary.Get().performerDeets);

        UIManager.I().GetPanel<UI_BattleShowCard>().Go(chosenMove_new);
    }

    /// <summary>
    /// Waits Timing(19) and, if the AI left a move, frames the arena centre, waits Timing(20) and
    /// performs it.
    /// </summary>
    IEnumerator State_OpponentPerformMove(int moveID)
    {
        yield return new WaitForSeconds(Timing(19));
        if (chosenMove_new != null)
        {
            CameraLerp.instance.SwitchState("Battle_opponentMoveInProgress_lessMovement");
            CameraLerp.instance.ChangeTarget(GetArena().Find("battleArena_centre"));
            yield return new WaitForSeconds(Timing(20));
            CompleteMove(moveID);
            PerformanceText();
        }
    }

    /// <summary>
    /// An effect that acts this tick gets a camera close-up and the two waits around it, and a busy
    /// effect resolves its multi-turn move first. An effect that does not act is ticked without any
    /// camera work.
    /// </summary>
    public IEnumerator TickEffectOnOoblet(BattleEffect effect, BattleOoblet oob)
    {
        if (effect.DoesSomethingThisTick())
        {
            CameraLerp.instance.ChangeTarget(oob.transform);
            CameraLerp.instance.Zoom(3);
            yield return new WaitForSeconds(Timing(24));


            if (effect.type == BattleMove_New.BattleMoveDo.busy)
            {
                yield return StartCoroutine(EndMultiturnMove(effect.src, effect.isCloneOf != null, oob, effect));
            }

                effect.Tick_Ooblet(oob);
            yield return new WaitForSeconds(Timing(25));

        }
        else
        {
            effect.Tick_Ooblet(oob);
        }

    }

    /// <summary>
    /// For each living member of the team, every busy effect with 0 or fewer turns left has its
    /// move resolved and is then ticked. The loop walks a list copied from the effects array as it
    /// was on entry.
    /// </summary>
    public IEnumerator EndAllMultiTurnsIfApplicable(BattleTeam team)
    {
        foreach (BattleOoblet oob in team.LivingMembers())
        {
            if(oob.effects != null)
            {
                List<BattleEffect> effects = HelperMonkey.ArrayToList(oob.effects);

                
                for (int i = 0; i < effects.Count; i++)
                {
                    BattleEffect effect = effects[i];
                    if (effect.type == BattleMove_New.BattleMoveDo.busy && effect.Turns() <= 0)
                    {
                        yield return StartCoroutine(EndMultiturnMove(effect.src, effect.isCloneOf != null, oob, effect));
                        effect.Tick_Ooblet(oob);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ticks every effect on every living member of the given team, one after another, then waits
    /// Timing(28). Unless the battle has ended, it enters the choose-move state that matches the
    /// current begin-turn state.
    /// </summary>
    IEnumerator State_PersistantAndFatigue(int team)
    {
        foreach (BattleOoblet oob in team == 0? playerTeam.LivingMembers() : enemyTeam.LivingMembers())
        {
            if (oob.effects != null)
            {
					List<BattleEffect> effects = HelperMonkey.ArrayToList(oob.effects);
                for (int i = 0; i < effects.Count; i++)
                {
                    BattleEffect e = effects[i];
                    yield return StartCoroutine(TickEffectOnOoblet(e,oob));
                }
            }
        }

        yield return new WaitForSeconds(Timing(28));

        if(!BattleEndTransitionState())
        TransitionState(battleState_new == BattleState.playerBeginTurn? BattleState.playerChooseMove : BattleState.opponentChooseMove);
    }

    




    /// <summary>
    /// Starts the win or loss state when a result exists, and tells the caller to stop its own
    /// transition.
    /// </summary>
    bool BattleEndTransitionState()
    {
        bool returner = WhoHasWon() != -1;
        if (returner)
        {
            TransitionState(WhoHasWon() == 0 ? BattleState.wonBattle : BattleState.lostBattle);
        }
        return returner;
    }

    /// <summary>
    /// Frames the selected card's owner, or the middle of the player's team when the card has no
    /// owner.
    /// </summary>
    public void ChosenCardChanged()
    {
        CameraLerp.instance.SwitchState("Battle_ChooseTarget");
        CameraLerp.instance.ChangeTarget(CreatureCardTarget(BattleCardInHand.selectedCard.move.owner));
    }

    /// <summary>
    /// Moves the shared target onto the creature's stand point, or to the centre of the player
    /// team's stand points when the creature is null.
    /// </summary>
    public Transform CreatureCardTarget(BattleOoblet oob)
    {
        if (oob != null)
        {
            CT().position = oob.StandPoint().position;
            CT().rotation = oob.StandPoint().rotation;
        }
        else
        {
            Transform center = CentreOfCreatureTargets(playerTeam.LivingMembers());
            CT().position = center.position;
            CT().rotation = center.rotation;
        }
        return CT();

    }

    /// <summary>
    /// With no winner, the performing team goes back to choosing, so a side keeps playing cards
    /// until the player ends the turn or the AI finds no move. Otherwise it enters the win or loss
    /// state.
    /// </summary>
    public void EndMoveTransitionState(int performerTeam)
    {
        if (WhoHasWon() == -1)
        {
            TransitionState(performerTeam == 0? BattleState.playerChooseMove : BattleState.opponentChooseMove);
        }
        else
        if (WhoHasWon() == 0)
        {
            TransitionState(BattleState.wonBattle);
        }
        else
        {
            TransitionState(BattleState.lostBattle);
        }
    }

    /// <summary>
    /// A transition to the current state is ignored. Branches that call TransitionState again, such
    /// as playerEndTurn into opponentBeginTurn, run EndState on the intermediate state too.
    /// </summary>
    public void TransitionState(BattleState to)
    {
        if(to == BattleState.lostBattle)
        {
            Debug.Log("who did this");
        }

        if (to == battleState_new)
        {
            return;
        }

        EndState(battleState_new);
        battleState_new = to;

        UI_BattleShowCard.ResetIfRunning();

        Rings_StateChanged();

        // Hides the hand and asks for confirmation; accepting calls FleeBattle and cancelling
        // calls ReturnToBattle.
        if (to == BattleState.playerAttemptingToFlee)
        {
            UIManager.I().GetPanel<UI_BattleShowHand>().Init();
            UI_BattleShowHand.instance.HideHand();
            UIManager.I().GetPanel<UI_ConfirmationDialog>().Init("flee battle?");
            UI_ConfirmationDialog.instance.action += FleeBattle;
            UI_ConfirmationDialog.instance.cancelAction += ReturnToBattle;
        }
        else if (to == BattleState.playerBeginTurn)
        {
            // The turn counter is raised before the result check, so the turn limit ends the
            // battle at the start of a turn, before any cards are dealt.
            currentMoveID_withinTurn = 0;
            currentTurnID++;

            battleFatigueValue_team0++;

            if(BattleEndTransitionState())
            {
                return;
            }
            
            UIManager.I().GetPanel<UI_BattleOobletSelector>().RoundsRemaining(RoundsRemaining());

            UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition("your turn!", BattleLibrary.Get().alrtKapow, BattleLibrary.Get().alrtKapowDeets2);


			AudioLibrary.Get().cards_newDeck.Play();
            // Action points and hand size come from per-count tables; for example, 2 participating
            // creatures read index 1.
            playerTeam.DealHand(BattleLibrary.Get().defaultActionPoints_player[participantsNumber-1], BattleLibrary.Get().defaultHandSize_player[participantsNumber - 1]);
            // Effects tick before cards can be played; that coroutine moves on to
            // playerChooseMove.
            StartCoroutine(State_PersistantAndFatigue(0));
            Accessories_TurnBegan(0);
        }
        else if (to == BattleState.playerChooseMove)
        {
            CameraLerp.instance.SwitchState("Battle_ChooseTarget_Nuh");
            CameraLerp.instance.ChangeTarget(CentreOfCreatures(playerTeam.LivingMembers()));

            UIManager.I().GetPanel<UI_BattleShowHand>().Init();
            UIManager.I().BeginCutSceneMode(false);

        }
        else if (to == BattleState.playerChooseTarget)
        {
            CollectInvolvedOoblets();

            UI_BattleOobletSelector.instance.StateChanged();
        }
        else if (to == BattleState.playerConfirmTarget)
        {
            // Multi-target moves skip picking a single creature and go to playerConfirmMove; all
            // others preselect a target.
            CollectInvolvedOoblets();

            if (chosenMove_new.move.IsMultiTarget())
            {
                TransitionState(BattleState.playerConfirmMove);
            }
            else
            {
                State_PlayerChooseTarget();
            }
        }
        else if (to == BattleState.playerPerformMove)
		{
            // The move counters advance, the beats cost is spent and the card is consumed before
            // the performance starts with the new move id.
            currentMoveID++;
            currentMoveID_withinTurn++;
            UIManager.I().BeginCutSceneMode(true);
			playerTeam.DepleteActionPoints(chosenMove_new.GetBeatsCost());
			UIManager.I().GetPanel<UI_BattleOobletSelector>().ActionPointsDepleted();
            playerTeam.ConsumeMove(chosenMove_new);
			State_PlayerPerformMove(currentMoveID);
		}
        else if (to == BattleState.opponentBeginTurn)
        {
            currentMoveID_withinTurn = 0;
            currentTurnID++;
            battleFatigueValue_team1++;

            if (BattleEndTransitionState())
            {
                return;
            }
            UIManager.I().GetPanel<UI_BattleOobletSelector>().RoundsRemaining(RoundsRemaining());

            UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition("their turn!", BattleLibrary.Get().alrtKapow, BattleLibrary.Get().alrtKapowDeets);
            UI_BattleShowHand.CloseIfInstanced(false);
            enemyTeam.DealHand(BattleLibrary.Get().defaultActionPoints_enemy[participantsNumber - 1], BattleLibrary.Get().defaultHandSize_enemy[participantsNumber - 1]);
            StartCoroutine(State_PersistantAndFatigue(1));
            Accessories_TurnBegan(1);
        }
        else if (to == BattleState.opponentChooseMove)
        {
            OpponentChooseMove();
        }
        else if (to == BattleState.playerEndTurn)
        {
            // Ending the player's turn passes straight to the opponent's turn.
            TransitionState(BattleState.opponentBeginTurn);
        }
        else if (to == BattleState.opponentPerformMove)
		{
            // The opponent's path mirrors the player's, except that the card is consumed before
            // the beats cost is spent.
            currentMoveID++;
            currentMoveID_withinTurn++;
            UIManager.I().BeginCutSceneMode(true);
            enemyTeam.ConsumeMove(chosenMove_new);
            enemyTeam.DepleteActionPoints(chosenMove_new.GetBeatsCost());
			StartCoroutine(State_OpponentPerformMove(currentMoveID));
		}
        else if (to == BattleState.wonBattle)
        {
            CloseAllBattleUI();
            StartCoroutine(State_PlayerWonBattle());
        }
        else if (to == BattleState.lostBattle)
        {
            CloseAllBattleUI();
            StartCoroutine(State_PlayerLostBattle());
        }
        else if (to == BattleState.playerConfirmMove)
        {
            StartCoroutine(State_PlayerConfirmMove());
        }
	}

    /// <summary>
    /// Only leaving playerPerformMove has exit work: target highlights are cleared and cutscene
    /// mode is turned off.
    /// </summary>
    void EndState(BattleState state)
    {
        if(state == BattleState.playerPerformMove)
        {
            ClearAppropriateTargets();
            UIManager.I().BeginCutSceneMode(false);
        }
    }

    /// <summary>
    /// The AI picks from the enemy's beats and hand. With no pick, the opponent's turn ends by
    /// starting the player's. Otherwise its first chosen target becomes the final target when the
    /// move targets at all.
    /// </summary>
    void OpponentChooseMove()
    {
        BattleEnemyAI.ChooseMove(enemyTeam.beats, enemyTeam.hand);
        if (BattleEnemyAI.chosenMove == null)
        {
            TransitionState(BattleState.playerBeginTurn);
        }
        else
        {
            chosenMove_new = BattleEnemyAI.chosenMove;
            chosenMove_new.finalTarget = chosenMove_new.move.IsTargeting() ? BattleEnemyAI.chosenTargets[0] : null;

            TransitionState(BattleState.opponentPerformMove);
        }


    }

    void State_OpponentSkippedMove()
    {
        TransitionState(BattleState.opponentEndTurn);
    }

    void State_PlayerSkippedMove()
    {
        TransitionState(BattleState.playerEndTurn);
    }

    bool EffectOnOobletExists(int team)
    {

        foreach (BattleOoblet o in BattleTeam.Get(team).LivingMembers())
        {
            if (o.effects != null && o.effects.Length >= 1)
            {
                return true;
            }
        }
        return false;
    }


	/// <summary>
	/// Runs each living member's turn-began hook for the team that is starting its turn.
	/// </summary>
	void Accessories_TurnBegan(int team)
	{
		List<BattleOoblet> creatures = team == 0? playerTeam.LivingMembers() : enemyTeam.LivingMembers();
		for (int i = 0; i < creatures.Count; i++)
		{
			creatures[i].Stats().OnBattleTurnBegan(creatures[i]);
		}
	}

    /// <summary>
    /// Runs each living creature's battle-began hook once, just before the first player turn.
    /// </summary>
    void Accessories_BattleBegan()
    {
        List<BattleOoblet> creatures = AllLivingOoblets();
        for (int i = 0; i < creatures.Count; i++)
        {
            creatures[i].Stats().OnBattleBegan(creatures[i]);
        }
    }
}
