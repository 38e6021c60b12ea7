/*
 * Starts wild-ooblet ambushes while the player stands in grass areas. Start collects circles from
 * every WavingGrassGroup in the scene. Update calls Tick every half second, and Tick checks game
 * state, the pause flag, the player's follow babies, a random roll and the grass circles. An
 * attack fades to black, builds a BattlePlan with a preview ooblet, then offers it through a
 * confirmation dialog that leads to the battle planner. With no follow babies, the player says a
 * line and is sent to another scene. ReturnedFromBattle restarts the checks after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;
using static NumberLibrary;

public class AttackOobletSpawner : MonoBehaviour
{
	public static AttackOobletSpawner instance;

	/// <summary>
	/// Filled in Start from each WavingGrassGroup's radius transforms, replacing any inspector
	/// value.
	/// </summary>
	public Radius[] radii;
	public Biome biome;
	float lastTick;
	[System.NonSerialized]
	public bool pause;
	[System.NonSerialized]
	public BattlePlan battlePlan;

	private void Start()
	{
        instance = this;

        WavingGrassGroup[] grasses = FindObjectsOfType<WavingGrassGroup>();
        List<Radius> foundSpawnRadii = new List<Radius>();
        foreach (WavingGrassGroup item in grasses)
        {
            for (int i = 0; i < item.radii.Length; i++)
            {
                Radius r = new Radius();
                r.position = item.radii[i].position;
                // Half the transform's world x scale, so a radius object scaled 4 gives a radius
                // of 2.
                r.radius = item.radii[i].lossyScale.x * .5f;
                foundSpawnRadii.Add(r);
            }
        }
        radii = foundSpawnRadii.ToArray();
	}

	void Update()
	{
		// Tick runs at most once per half second of game time.
		if (Time.time > lastTick + .5f)
		{
			lastTick = Time.time;
			Tick();
		}
	}

    public static void ReturnedFromBattle()
    {
        if (instance == null) { return; }
        if (OobletManager.I().NumberOfFollowBabies(true) < 1)
        {
            instance.GoHome();
            return;
        }
        instance.pause = false;
        // Pushes lastTick ahead so the next Tick waits 7.5 s. Returning at t=100 sets lastTick to
        // 107, and Tick next runs once Time.time passes 107.5.
        instance.lastTick = Time.time + 7;
    }

    void Tick()
	{
		// if cutscene or somebody's talking, ignore everything.
		if (GameManager.I().currentState != GameManager.GameState.normal)
		{
			return;
		}

		if (pause) { return; }

		// if player has no babies, go home.
		if (OobletManager.I().NumberOfFollowBabies(true) < 1)
		{
			GoHome();
			return;
		}

		// randomly roll here.
		if (HelperMonkey.PercentBasedChance(95, 100))
		{
			return;
		}

		// if the player is within a radius of grass
		if (HelperMonkey.PositionIsInsideRadii(radii,Player.instance.transform.position))
		{
			// Pause is set before the coroutine starts, so later ticks can't begin a second
			// attack.
			pause = true;
			Attack();
		}
	}

	void Attack()
	{
		StartCoroutine(AttackRoutine());
	}

	void GoHome()
	{
		pause = true;
		StartCoroutine(GoHoemRoutine());
	}

	IEnumerator GoHoemRoutine()
	{
		DialogueHandler.I().AddStringReplacer("[replaceMeBattle]", "uh oh I don't have any ooblets with me! I gotta get OUT OF HERE before I embarass myself");
		DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, NPCLibrary.Get().postBattleReward_player, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
		// Waits for the spoken line to close before the scene transition starts.
		while (GameManager.I().currentState == GameManager.GameState.dialogue)
		{
			yield return null;
		}
        GameManager.I().sceneTransition = new SceneTransition(SceneTag.newBadgetown_whitebox, .4f, .4f, SceneTransition.TravelMode.walk);
		GameManager.I().BeginLoadScene();
	}

	IEnumerator AttackRoutine()
	{
		// The cutscene state makes Tick return early for the whole attack sequence.
		GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
		yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(.5f, .5f, FadeInFadeOut.fademode.alpha));
		// The ooblet, preview and camera switch are set up while the screen is black.
		CreateBattlePlan();
        yield return new WaitForSeconds(1);
        string msg = battlePlan.GetMsg();
		UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 0).Init(msg, -300);
		UI_ConfirmationDialog.instance.action += InitiateBattle;
		// With cancel disabled, the dialog's action, InitiateBattle, is the only way on.
		UI_ConfirmationDialog.instance.DisableCancelBtn();
		yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(.5f, 0, FadeInFadeOut.fademode.alpha));
	}

	#region attackBattleCreation

    public void InitiateBattle()
    {
        UIManager.I().GetPanel<UI_BattlePlanner>(null, 0).Init_Attack(battlePlan);
        battlePlan.EndSFS();
    }

    public void CreateBattlePlan()
    {
        OobletSpecies species = OobletLibrary.Get().GetRandomSpeciesForWorld(biome);

        OobletStats copy = OobletLibrary.Get().GetOobletType(species).defaultStats[0].Clone();
        // Works on a clone of the species' first default stats, with the level set to 4 and the
        // variation randomized.
        copy.level = 4;
        copy.RandomizeVariation(false , false);
        // Needs a scene object named oobletSpotThing, which anchors the spawn, the preview, the
        // override hook and the camera.
        GameObject oobContainer = copy.oobletType.SpawnOoblet(copy, GameObject.Find("oobletSpotThing").transform.position, Quaternion.identity);
        OobletController oob = oobContainer.GetComponent<OobletController>();
        BattlePlan.overridePositionHook = GameObject.Find("oobletSpotThing").transform;
        battlePlan = new BattlePlan();
        battlePlan.CreateBattlePlan_Attack(oob.stats);
        battlePlan.CreatePreviewScene(GameObject.Find("oobletSpotThing").transform);
        Player.instance.ToggleRenderers();
        CameraLerp.InstantSwitch(GameObject.Find("oobletSpotThing").transform, "wildOoblet_Preview");
        oob.OverrideIdle(OobletLibrary.Get().danceIdles[1], 1);
    }

    #endregion
}
