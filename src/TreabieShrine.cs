/*
 * Lets the player offer one collectable item at a shrine and then stages a cutscene in which three
 * ooblets gather and offer a battle. DetermineAction lets the player use the shrine only once its
 * town project is done and the current region record holds no item. After that, the
 * UI_TreabieShrine panel takes over. ConfirmPlaceTreabie stores the chosen item in itmToPlace and
 * asks for confirmation, and PlaceTreabieRoutine walks the player over, places the item, spawns
 * the ooblets into the ooblets array and builds battlePlan from the first of them. Confirming
 * opens the battle planner, and either cancel path goes through CancelBattle, which sends the
 * ooblets home and restores the player and camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Prime31.ZestKit;
public class TreabieShrine : MonoBehaviour, IInteractable {
	public Transform treabieHook;
	public float sizeMult;
	public Transform hidePosition;
	CollectableItem itmToPlace;
	OobletStats[] ooblets;
	BattlePlan battlePlan;
  public void DetermineAction(PlayerInteraction i)
  {
    // Only button press 0 queues anything; any other press leaves the interaction without a
    // completion callback.
    if (i.btnPress == 0)
    {
	    
	    // The locked altar is checked before the occupied slot, and each branch returns so Use is
	    // never queued alongside an alert.
	    if (TownProjectState.Get(TownProjects.TownProjectTag.legacy_treabieAltar, true).Status != TownProjects.TownProjectStatus.done) {
		    i.completeAction += CantUseYet;
		    return;
	    }
	    if (Shrine().item != null) {
		    i.completeAction += AlreadyItemAlert;
		    return;
	    }
	    
      i.completeAction += Use;
      i.SetDelay(0.1f);
      i.SetEndDelay(0);
    }
  }

  public void Use (PlayerInteraction i) {
	  UIManager.I().GetPanel<UI_TreabieShrine>().Init(this);
  }
  
  public void CantUseYet(PlayerInteraction i)
  {
    DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I don't know what this thing is", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
  }
  
  public void AlreadyItemAlert(PlayerInteraction i)
  {
    DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "I've already offered a treabie today...", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
    AudioLibrary.Get().errorSound.Play();
  }
  
    public void ConfirmPlaceTreabie(CollectableItem treabie) {
		GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
		itmToPlace = treabie;
		ItemName_Color();
	    // The [itemName] placeholder is replaced with the yellow-highlighted name; cancelling
	    // returns to normal state because cutscene state was entered just above.
	    UIManager.I().GetPanel<UI_ConfirmationDialog>().Init("place [itemName] on Treabie Shrine?".Replace("[itemName]", ItemName_Color() ),0);
	    UI_ConfirmationDialog.instance.action += PlaceTreabie;
	    UI_ConfirmationDialog.instance.cancelAction += GameManager.I().GoToNormalState;
    }
  
    void PlaceTreabie() {
	    StartCoroutine(PlaceTreabieRoutine());
	    // The routine starts before the shrine panel closes; BeginClose is skipped if the panel is
	    // already closing or closed.
	    if (!UI_TreabieShrine.ClosingOrClosed()) {
		    UI_TreabieShrine.instance.BeginClose();
	    }
    }

	string ItemName_Color() {
		return GraphicsLibrary.Get().HighlightRichText_Yellow(itmToPlace.DisplayName());
	}

	// Use this for initialization
	public void Start () {
		StartCoroutine(SetupWhenReady());
	}

	IEnumerator SetupWhenReady() {
		// Waits while the scene index is 0 before reading the region record, so a stored offering
		// is rebuilt on the hook when the scene loads.
		while (GameManager.I().WhatSceneAreWeIn() == 0) {
			yield return null;
		}
		if (Shrine().item != null) {
			RenderItem(Shrine().item);
		}
	}
	
	IEnumerator CameraStuff() {
		// Needs a scene object named "TreabieCam"; the coroutine ends when the static isGoing flag
		// clears.
		FancyCameraMovement cam = GameObject.Find("TreabieCam").GetComponent<FancyCameraMovement>();
		cam.Go(false);
		cam.cutsceneAfterThis = true;
		while (FancyCameraMovement.isGoing) {
			yield return null;
		}
	}

	IEnumerator PlaceTreabieRoutine() {
		Transform standHook = transform.Find("standHook");
		GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
		// The target is one unit back along standHook's forward axis, and the position is snapped
		// to that same point later so any arrival offset is removed.
		Player.instance.SetPathTargetWithFixedOrientation(standHook.position, standHook.position - standHook.forward);
		while (!Player.instance.ReachedTarget()) {
			yield return null;
		}
		CameraLerp.InstantSwitch(transform, "placeTreabie");
		Player.instance.navMeshAgent.isStopped = true;
		Player.instance.transform.position = standHook.position-standHook.forward;
		Player.instance.transform.rotation = standHook.rotation;
		Player.instance.PA().PlayClip("plant");
		yield return new WaitForSeconds(1);
		// The item is placed one second into the "plant" clip, then the player walks four units
		// back from the hook.
		PlaceItem(itmToPlace);
		yield return new WaitForSeconds(0.5f);
		Player.instance.SetPathTarget(standHook.position - standHook.forward * 4, false);
		yield return StartCoroutine(CameraStuff());
		bool attracted = true;
		if (attracted){
			CameraLerp.InstantSwitch(transform, "placeTreabie");
			// SFS with treabie
			SpawnOoblets_New();
			yield return new WaitForSeconds(5);
			// The battle is built around the first of the three spawned ooblets.
			CreateBattlePlan(ooblets[0]);
		}
		if (!attracted) {
			yield return new WaitForSeconds(1);
			// none attracted msg
			CameraLerp.InstantDefault();
			DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "looks like nobody is interested in my [itemName]...".Replace("[itemName]", ItemName_Color() ),DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
		}
	}

	public void CreateBattlePlan(OobletStats s) 
	{
		s.level = 4;
		OobletController oc = s.OC();
		// The static override hook must be set before the plan is created so the battle is laid
		// out around the offering.
		BattlePlan.overridePositionHook = treabieHook;
		battlePlan = new BattlePlan();
		battlePlan.CreateBattlePlan_TreabieShrine(oc.stats);
		// Hides the player for the battle preview; CancelBattle toggles the renderers back only if
		// the player is still invisible.
		Player.instance.ToggleRenderers();
		CameraLerp.InstantSwitch(battlePlan.GetCenter(), "cutsceneZommedInCam2");
		oc.OverrideIdle(OobletLibrary.Get().danceIdles[1], 1);
		UIManager.I().GetPanel<UI_ConfirmationDialog>().Init(battlePlan.GetMsg(), -300);
		// Confirming opens the planner, and cancelling here or later in the planner both lead to
		// CancelBattle.
		UI_ConfirmationDialog.instance.action += InitiateBattle;
		UI_ConfirmationDialog.instance.cancelAction += CancelBattle;
	}

	public void CancelBattle() {
		GameManager.I().TransitionState(GameManager.GameState.normal, 0);
		foreach (OobletStats oStat in ooblets) {
			// Each spawned ooblet runs home and the array is cleared.
			oStat.OC().RunHome();
		}
		ooblets = null;
		if (Player.instance.invisible) {
			Player.instance.ToggleRenderers();
		}
		CameraLerp.InstantDefault();	
	}
	
	public void InitiateBattle() {
		UIManager.I().GetPanel<UI_BattlePlanner>().Init(battlePlan);
		UI_BattlePlanner.instance.cancelAction += CancelBattle;
		battlePlan.EndSFS();
	}

	Biome WhatBiome(HarvestedItem treabie) {
		if (treabie == null) {
			return SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).biome;
		}
		// Each effect maps to its biome, for example portforward gives Biome.portForward; any
		// other effect, like a null treabie, uses the current scene's biome.
		switch (treabie.treabieShrineEffect) {
			case HarvestedItem.TreabieShrineEffect.elswair:
				return Biome.elswair;
			case HarvestedItem.TreabieShrineEffect.mamoonia:
				return Biome.mamoonia;
			case HarvestedItem.TreabieShrineEffect.nullwhere:
				return Biome.nullwhere;
			case HarvestedItem.TreabieShrineEffect.portforward:
				return Biome.portForward;
			
			default:
				return SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).biome;
		}
	}
	
	/// <summary>
	/// Three weights passed to RandomizeVariation: uncommon puts 90 of 100 on the second slot,
	/// gleamy 90 on the third. Like WhatBiome, a null treabie falls back to the normal weights.
	/// </summary>
	int[] Likelies(HarvestedItem treabie) {
		int[] normal = OobletStats.GetNormalLikelies();
		if (treabie == null) {
			return normal;
		}
		switch (treabie.treabieShrineEffect) {
			case HarvestedItem.TreabieShrineEffect.uncommon:
				return new int[] { 9, 90, 1 };
			case HarvestedItem.TreabieShrineEffect.gleamy:
				return new int[] { 5, 5, 90 };
			
			default:
				return normal;
		}
	}
	void SpawnOoblets_New() {
		// The species is picked once, so all three ooblets share it and only their variation is
		// rolled separately.
		OobletSpecies species = OobletLibrary.RandomOobletForBiome(WhatBiome(itmToPlace as HarvestedItem));
		int amnt = 3;
		ooblets = new OobletStats[amnt];
		// With 3 ooblets the step is 120 degrees, so the points sit 0.45 units from the hook at 0,
		// 120 and 240 degrees, each facing the hook.
		float oriInc = 360f / amnt;
		for (int i = 0; i < amnt; i++) {
			Transform origin = new GameObject("TREABIEPOINT").transform;
			origin.position = treabieHook.position + Quaternion.Euler(0, i * oriInc, 0) * (Vector3.forward * 0.45f);
			origin.LookAt(treabieHook);
			OobletStats stat = OobletLibrary.Get().GetRandomStarterMobletStats(species);
			int[] lkly = Likelies(itmToPlace as HarvestedItem);
			stat.RandomizeVariation(lkly);
			// Each ooblet appears at hidePosition and then walks to its own point.
			stat.oobletType.SpawnOoblet(stat, hidePosition.position, Quaternion.identity);
			stat.OC().GoHere(origin);
			ooblets[i] = stat;
		}
	}

	/// <summary>
	/// The item is taken from the inventory, then shown, then stored in the region record; that
	/// stored item is what later makes DetermineAction refuse and SetupWhenReady re-render.
	/// </summary>
	void PlaceItem(CollectableItem itm) {
		InventoryManager.PlayerInv().ConsumeThis(itm);
		RenderItem(itm);
		Shrine().PlaceItem(itm);
	}

	void RenderItem(CollectableItem itm) {
		GameObject itmRepresentation = HelperMonkey.MakeMesh(itm.mesh);
		itmRepresentation.transform.SetParent(treabieHook, false);
		// Scales by the inverse of the bounds diagonal times sizeMult, so for example a diagonal
		// of 2 with sizeMult 0.5 gives a local scale of 0.25.
		float size = itmRepresentation.GetComponent<MeshRenderer>().bounds.size.magnitude;
		itmRepresentation.transform.localScale = Vector3.one * (1f/size) * 1 * sizeMult;
	}
	
	RegionLog.TreabieShrine Shrine() {
		// The region's shrine record is created on first access, so callers never see null.
		if (RegionLog.GetCurrent().shrine == null) {
			RegionLog.GetCurrent().shrine = new RegionLog.TreabieShrine();
		}
		return RegionLog.GetCurrent().shrine;
	}
	public bool CanBeInteractedWith() {
		return true;
	}

	public string[] FetchHeaders() {
		return new string[0];
	}
}
