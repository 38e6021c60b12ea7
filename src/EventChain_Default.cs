/*
 * Runs the default world event chain. It sets up the chain from the default event template, sends
 * scheduled mail on fixed day numbers and hosts the coroutines that dialogue steps hand over to.
 * Most public actions start a coroutine that saves the camera target and setting, waits for a
 * cutscene or UI to finish, restores the camera and then calls PerformNextNodeOfCurrentNPC to
 * resume the current NPC's dialogue. On waking, it may start a one-time tutorial that explains
 * wishies. Each tutorial step subscribes the next one to the tutorial text's doneAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventChain_Default : WorldEventChain
{

	private EventTemplate qt;
	public override void InitializeEventChain(bool firstTime)
	{
		// Fetched on every initialisation, but the default state is loaded from it only the first
		// time.
		qt = DataLibrary.Get().et_default;

		if (firstTime)
		{
			LoadDefaultState(qt);
		}

	}

	

	public override void NewDay_Instance(int day, GameManager.DayTag newDayTag)
	{

		// Mail named after the next day is sent the day before, so day 2 sends the day-3 mail.
		// Days with no branch, such as 10 or 13, send nothing.
		if (day == 2)
		{
			QuestLibrary.Get().scheduledMail_day3a.Send(NPCName.churles);
		}

		// Sent only on a snowy day while the snow statistic still reads zero.
		if (newDayTag == GameManager.DayTag.snowy && Stats.Statistics.I().GetCountOfAction(Stats.ActionType.snowOccured) == 0)
		{
			QuestLibrary.Get().scheduledMail_snowDay.Send(NPCName.meed);
			
		}
		

		if (day == 3)
		{
			QuestLibrary.Get().scheduledMail_speedyGrow.Send(NPCName.meed);
			QuestLibrary.Get().scheduledMail_day4.Send(NPCName.padrig);
		
		}
		if (day == 4)
		{
			QuestLibrary.Get().scheduledMail_day5.Send(NPCName.sprin);
			QuestLibrary.Get().scheduledMail_day5b.Send(NPCName.tinstle);

		}
		if (day == 5)
		{
			QuestLibrary.Get().scheduledMail_day6.Send(NPCName.outgrid);

		}
		if (day == 6)
		{
			QuestLibrary.Get().scheduledMail_day7.Send(NPCName.sprin);
			

		}
		
		if (day == 7)
		{
			QuestLibrary.Get().scheduledMail_day8.Send(NPCName.rugnolia);

		}
		
		if (day == 8)
		{
			QuestLibrary.Get().scheduledMail_day9.Send(NPCName.tinstle);
	
		}

		if (day == 9)
		{
			QuestLibrary.Get().scheduledMail_day10b.Send(NPCName.arah);
		}

		if (day == 11)
		{
			QuestLibrary.Get().scheduledMail_day12.Send(NPCName.videon);

		}

		if (day == 14)
		{
			QuestLibrary.Get().scheduledMail_day15.Send(NPCName.dubble);

		}

		if (day == 19)
		{
			QuestLibrary.Get().scheduledMail_day20.Send(NPCName.churles);

		}
		
	}

	public void GiveMoney()
	{
		// The routine is named by a string, so Unity finds it on this behaviour at runtime.
		// Renaming GiveMoneyCutscene would stop it from being found.
		StartCoroutine(DialogueYieldWhileCutscene("GiveMoneyCutscene"));
	}

	// The gummies handed over in the tower's cutscene after its ooblets are beaten; the flag is
	// what the tower's lever waits for.
	IEnumerator GiveMoneyCutscene()
	{
		SetBool(ValueKey.SCOOP_has_money_been_given, true);
		var money = new Reward { rewardType = Reward.RewardType.money, quantity = 100 };
		yield return StartCoroutine(DialogueMessageReciever.I().GiveItems(new Reward[] { money }));
	}

	public void BalloonUI()
	{
		StartCoroutine(DialogueYieldWhileCutscene("BalloonUIRoutine"));
	}

	/// <summary>
	/// The region picker, open until the player picks a place (the balloon takes off) or cancels.
	/// </summary>
	IEnumerator BalloonUIRoutine()
	{
		// This call is made only for its side effect. The loop then polls each frame until
		// GetOpenPanel no longer finds the panel.
		UIManager.I().GetPanel<UI_QuickRegionChange>();
		while (UIManager.I().GetOpenPanel<UI_QuickRegionChange>() != null)
		{
			yield return null;
		}
	}

	public void FlyAway()
	{
		// The wait starts before the dialogue advances. Depart runs once the state leaves
		// dialogue, and it needs a HotAirBalloonCaller in the loaded scenes.
		StartCoroutine(FlyAwayWhenDialogueExit());
		PerformNextNodeOfCurrentNPC();
	}

	IEnumerator FlyAwayWhenDialogueExit()
	{
		while (GameManager.I().currentState == GameManager.GameState.dialogue)
		{
			yield return null;
		}
		UnityEngine.Object.FindObjectOfType<HotAirBalloonCaller>().Depart();

	}

	IEnumerator DialogueYieldWhileCutscene(string cutsceneRoutine)
	{
		// The camera target and setting are captured before the cutscene so they can be restored
		// once it finishes, however it moved the camera.
		var originalTarget = CameraLerp.instance.cameraTarget;

		var originalSetting = CameraLerp.instance.cameraSetting;
		yield return StartCoroutine(cutsceneRoutine);
		CameraLerp.instance.SwitchState(originalSetting);
		CameraLerp.instance.ChangeTarget(originalTarget);
		PerformNextNodeOfCurrentNPC();

	}


	/// <summary>
	/// Does the same as DialogueYieldWhileCutscene but takes an IEnumerator, so the routine can
	/// come from any object.
	/// </summary>
	IEnumerator DialogueYieldWhileRoutine(IEnumerator routine)
	{
		var originalTarget = CameraLerp.instance.cameraTarget;

		var originalSetting = CameraLerp.instance.cameraSetting;
		yield return StartCoroutine(routine);
		CameraLerp.instance.SwitchState(originalSetting);
		CameraLerp.instance.ChangeTarget(originalTarget);
		PerformNextNodeOfCurrentNPC();

	}

	public override void AnySceneLoaded(SceneTag scene)
	{
		ShopManager.I().SceneLoaded(scene);
	}

	public void JoinMossprouts()
	{

		PerformNextNodeOfCurrentNPC();
	}


	public void JoinFrunbuns()
	{
		StartCoroutine(DialogueYieldWhileCutscene("FrunbunsCutscene"));
	}

	public void JoinPeaksnubs()
	{

		PerformNextNodeOfCurrentNPC();
	}

	
	public void FrunbunsSignup()
	{
		
	}
	
	

	IEnumerator FrunbunsCutscene()
	{

		// Builds a common player ooblet from a clone of the library template and spawns it
		// following the player.
		var petu = OobletManager.I().MakePlayerOoblet(OobletLibrary.Get().GetTemplate("petula_runtling").Clone(), true, false, OobletSpeciesData.SpeciesVariation.Rarity.common);
		
		petu.InstanceAsFollowBaby(Player.instance.transform);

		yield return null;

		// Runs one frame later. From then on, "[clubhouse]" in dialogue text is replaced with the
		// club name.
		DialogueHandler.I().AddStringReplacer("[clubhouse]", "Frunbuns");

	}

	public override void WokeUp_Instance()
	{
		// Skipped once the tutorial has run or when there are no daily challenges to explain.
		if (GameManager.I().eventOccured_wishiesSplained == true) return;
		if (QuestManager.I().HasDailyChallenges() == false) return;
		StartCoroutine(WaitForGameHud());

	}

	IEnumerator WaitForGameHud()
	{
		while (UI_GameHUD.instance == null)
		{
			yield return null;

		}
		
		// The flag is set only after the HUD exists, just before the tutorial starts.
		GameManager.I().eventOccured_wishiesSplained = true;
		SplainWishies1();

	}

	void SplainWishies1()
	{
		// Leaves normal play for the tutorial. Splain4 ends it and returns the game to normal
		// state.
		GameManager.I().TransitionState(GameManager.GameState.nonGame);
		UIManager.I().GetPanel<UI_GameHUD>();

		TTL().splainWishies.ShowIfNotShowing();
		
		UIManager.I().GetPanel<UI_LookAtThis>().matchPosition = new Vector3(180, 120, 0);
		UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(0XC003D), 2.6f,	0.7f);


		UI_TutorializedText.instance.doneAction += SplainWishies2;
	}

	void SplainWishies2()
	{
		Debug.Log("splain2");
		UIManager.I().GetPanel<UI_LookAtThis>().matchPosition = new Vector3(960, 540, 0);
		UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(0XC003D), 6f, 0.7f);

		UIManager.I().GetPanel<UI_TutorialImage>().DisplayImage(TTL().wishiesUI);
		TTL().splainWishies2.ShowIfNotShowing();
		
		UI_TutorializedText.instance.doneAction += SplainWishies3;

	}

	void SplainWishies3()
	{
		Debug.Log("splain3");
		UIManager.I().GetPanel<UI_LookAtThis>().matchPosition = new Vector3(403.2f, 1066.7f, 0);
		UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(0XC003D), 2.5f, 0.7f);

		TTL().splainWishies3.ShowIfNotShowing(); 

		UI_TutorializedText.instance.doneAction += Splain4;

	}

	void Splain4()
	{
		Debug.Log("splain4");
		UI_TutorialImage.CloseIfInstanced();
		UI_LookAtThis.instance.BeginClose();

		GameManager.I().GoToNormalState();
		TTL().End();

	}

}
