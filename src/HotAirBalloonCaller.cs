/*
 * Lowers a balloon to a ground target, boards the player, their following ooblets and optionally
 * the NPC gimble, then raises it and starts a scene load; a separate arrival path lowers it and
 * lets everyone out. DetermineAction subscribes CallBalloon or TalkToGimble to the interaction's
 * completeAction depending on whether gimble's controller exists. Balloon() is the shared
 * accessor: it returns repBalloon when PlayerGetOnBoard set one, otherwise it lazily instantiates
 * the prefab at balloonStart. Once balloonIsLanded is true, CallBalloonRoutine skips the descent.
 * Every walk or boarding wait is bounded by a six-second unscaled Timeout, so a stuck agent only
 * delays the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;

public class HotAirBalloonCaller : MonoBehaviour, IInteractable {
	
	/// <summary>
	/// Created once by Balloon(); ArriveBalloon returns this field directly.
	/// </summary>
	GameObject balloon;
	public float lowerTime;
	public Transform balloonStart;
	public float time1;
	public float waitTimeTest = 10;
	public Transform balloon_groundTarget;
	public AnimationCurve curve;

	public Transform enterFromHere;
	NPCController balloonManner;

	bool balloonIsLanded;

	GameObject repBalloon;

	public bool CanBeInteractedWith(){
		return !GameManager.I ().specialFeature_balloonCallerDisabled;	// just nice so we can artifically block the player from using the bell in some scenes
	}

	/// <summary>
	/// Button 0 subscribes CallBalloon when gimble has no controller in the scene and TalkToGimble
	/// when it does; button 1 subscribes OpenDebug. The handlers run when the interaction
	/// completes, not here.
	/// </summary>
	public void DetermineAction(PlayerInteraction i){
		
		if (GameManager.I ().specialFeature_balloonCallerDisabled) {
			return;
		}

		if (i.btnPress == 0) {
			if (NPCController.Get (NPCName.gimble) == null) {
				i.completeAction += CallBalloon;
			} else {
				i.completeAction += TalkToGimble;
			}
		}

		if (i.btnPress == 1) {
			i.completeAction += OpenDebug;
		}
	}

	/// <summary>
	/// Arrivals by balloon return early and leave the balloon where the descent code puts it. Any
	/// other arrival places the balloon already on the ground target and hooks gimble at the
	/// balloon stand point.
	/// </summary>
	public void SceneLoaded(SceneTransition.TravelMode travelMode){

		if (travelMode == SceneTransition.TravelMode.balloon) {
			return;
		}

		Balloon ().transform.position = balloon_groundTarget.transform.position;
		Balloon ().transform.rotation = balloon_groundTarget.transform.rotation;

		WorldEventChain.ManuallyHookNPC ("balloonSpot_mustBePresentInBalloonScenes", NPCName.gimble, true, false);
	}

	public void OpenDebug(PlayerInteraction i){
		UIManager.I ().GetPanel<UI_QuickRegionChange> ();
	}
	
	public string[] FetchHeaders (){
		return new string[0];
	}

	void TalkToGimble(PlayerInteraction i){
		// The flag is set before speaking, so dialogue conditions evaluated during this
		// conversation already see it.
		DialogueConditionChecker.balloonPersonTalkedToviaBell = true;
		DialogueHandler.I ().JustSpeak (NPCName.gimble, StaticNPCData.Get (NPCName.gimble).workDialogue, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
	}

	void CallBalloon(PlayerInteraction i){
		StartCoroutine (CallBalloonRoutine ());
	}

	public void Depart(){
		StartCoroutine (PlayerGetOnBoard (null, false, SceneTag.notApplicable));
	}

	/// <summary>
	/// Clears gimble's stored stand point, then reuses the existing controller or instances one at
	/// the balloon's npcStand child. Parenting to that child makes gimble ride along with every
	/// later tween of the balloon.
	/// </summary>
	void HookGimble(){
	
		NPCStatus.Get (NPCName.gimble).standPoint = null;
		Transform gimble_standPoint = Balloon ().transform.Find ("npcStand");

		if(NPCController.Get(NPCName.gimble) == null){
			balloonManner = WorldManager.I ().InstanceNPC (NPCName.gimble, gimble_standPoint, false);
		}else {
			balloonManner = NPCController.Get (NPCName.gimble);
		}

		balloonManner.transform.position = gimble_standPoint.position;
		balloonManner.transform.rotation = gimble_standPoint.rotation;
		balloonManner.transform.parent = gimble_standPoint;
	}

	/// <summary>
	/// A replacement balloon takes priority over this component's own instance, which is created at
	/// most once. With repBalloon null and balloon null, the first call instantiates at
	/// balloonStart and later calls return that same object.
	/// </summary>
	GameObject Balloon (){

		if (repBalloon != null) {
			return repBalloon;
		}

		if (balloon == null) {
			balloon = GameObject.Instantiate (DataLibrary.Get ().balloonPrefab, balloonStart.position, balloonStart.rotation);
		}

		return balloon;
	}

	IEnumerator CallBalloonRoutine(){
		// Only an unlanded balloon is reset to the start point; a landed one keeps its ground
		// position.
		if (!balloonIsLanded) {
			Balloon ().transform.position = balloonStart.position;
		}

		GameManager.I ().TransitionState (GameManager.GameState.cutscene);
		
		if (!balloonIsLanded) {
			// The tween runs from the current position to the ground target over lowerTime
			// seconds, shaped by curve.
			var tweeny = Balloon ().transform.ZKpositionTo (balloon_groundTarget.transform.position, lowerTime).setAnimationCurve (curve);

			tweeny.start ();

			// The camera snaps to look up at camTarget1, then after time1 seconds snaps to the
			// second state while the descent continues.
			CameraLerp.instance.SwitchState ("lookUpAtBalloon");
			CameraLerp.instance.ChangeTarget (balloon.transform.Find ("camTarget1"), false);
			CameraLerp.instance.InstantSnapToState ();

			yield return new WaitForSeconds (time1);

			CameraLerp.instance.SwitchState ("lookAtBalloon");
			CameraLerp.instance.InstantSnapToState ();

			while (tweeny.isRunning 	()) {
				yield return null;
			}
		}

		balloonIsLanded = true;

		// Walks the player to enterFromHere, facing along its forward direction.
		Player.instance.SetPathTargetWithFixedOrientation (enterFromHere.position, enterFromHere.position + enterFromHere.forward);

		Timeout tm = new Timeout ();
		// The wait ends when the horizontal distance drops under 0.2 units or after six seconds,
		// whichever comes first.
		while (HelperMonkey.FlattenedDistance (Player.instance.transform.position, enterFromHere.transform.position) > 0.2f && !tm.TimedOut (6)) {
			yield return null;
		}

		DialogueHandler.I ().JustSpeak (NPCName.gimble, StaticNPCData.Get (NPCName.gimble).workDialogue, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
	}

	/// <summary>
	/// StartCoroutine runs ArriveBalloonRoutine synchronously up to its first yield, and that part
	/// calls Balloon(), so the field is normally assigned before it is returned.
	/// </summary>
	public GameObject ArriveBalloon(){
		StartCoroutine (ArriveBalloonRoutine ());
		return balloon;
	}

	IEnumerator PlayAudio(){
		// Plays the blast sequence balloonAudioBlasts times, with a random gap between
		// balloonBlastMin and balloonBlastMax seconds between plays.
		for (int i = 0; i < AudioLibrary.Get ().balloonAudioBlasts; i++) {
			AudioManager.I ().PlaySequence (AudioLibrary.Get ().balloonAudio);

			yield return new WaitForSeconds (Random.Range (AudioLibrary.Get ().balloonBlastMin, AudioLibrary.Get ().balloonBlastMax));
		}
	}

	void OpenBalloonDoor(){
		Transform door = Balloon ().transform.Find ("balloonDoor");
		// Opening swings the door to local yaw -70 over one second; closing returns it to 90 over
		// 0.3 seconds.
		door.ZKlocalEulersTo (new Vector3 (0, -70, 0), 1f).setEaseType (EaseType.SineOut).start ();
	}

	void CloseBalloonDoor(){
		Transform door = Balloon ().transform.Find ("balloonDoor");
		door.ZKlocalEulersTo (new Vector3 (0, 90, 0), 0.3f).setEaseType (EaseType.SineOut).start ();
	}

	/// <summary>
	/// Order matters: gimble is hooked before the descent so he rides down. Control returns only
	/// after the tween ends. The exit starts one frame after the player is unparented, and the door
	/// closes two seconds later.
	/// </summary>
	IEnumerator ArriveBalloonRoutine(){
		StartCoroutine (PlayAudio ());
		Balloon ().transform.position = balloonStart.position;
		HookGimble ();
		GameManager.I ().TransitionState (GameManager.GameState.cutscene);

		var tweeny = balloon.transform.ZKpositionTo (balloon_groundTarget.transform.position, lowerTime).setAnimationCurve (curve);

		tweeny.start ();

		CameraLerp.instance.SwitchState ("lookUpAtBalloon");
		CameraLerp.instance.ChangeTarget (balloon.transform.Find ("camTarget1"), false);
		CameraLerp.instance.InstantSnapToState ();

		yield return new WaitForSeconds (time1);

		CameraLerp.instance.SwitchState ("lookAtBalloon");

		while (tweeny.isRunning ()) {
			yield return null;
		}

		OpenBalloonDoor ();
		CameraLerp.instance.ChangeTargetToPlayer ();
		CameraLerp.instance.DefaultState ();

		List<PlayerOoblet> followBabies = OobletManager.I ().GetCurrentFollowBabies ();

		for (int i = 0; i < followBabies.Count; i++) {
			// Ooblets and the player were parented to the balloon while boarding; navigation
			// resumes and parents are cleared so they move independently again.
			followBabies [i].followBaby.OC ().ResumeNavMeshAgentControl ();
		}

		balloonIsLanded = true;

		for (int i = 0; i < followBabies.Count; i++) {
			followBabies [i].followBaby.transform.parent = null;
		}
		Player.instance.transform.parent = null;
		Player.instance.ResumePlayerControl ();
		yield return null;

		StartCoroutine (HumansExitBalloon());

		yield return new WaitForSeconds (2f);

		CloseBalloonDoor ();

		// When BalloonExit returns true, the state is left as cutscene for the event chain;
		// otherwise normal play resumes.
		if (!WorldEventChain.BalloonExit (GameManager.I ().WhatSceneAreWeIn ())) {
			GameManager.I ().TransitionState (GameManager.GameState.normal);
		}
	}

	/// <summary>
	/// Gimble walks first to the balloon's goIn point, then to the scene's stand hook, with each
	/// leg ending on arrival or after six seconds.
	/// </summary>
	IEnumerator NPCExit(){
		Transform[] hks = new Transform[]{ Balloon ().transform.Find ("goIn"), SceneInfo.Current ().GetStandHook ("balloonSpot_mustBePresentInBalloonScenes")};

		for (int i = 0; i < hks.Length; i++) {
			balloonManner.WalkToHere (hks [i], false, true);
			Timeout tm = new Timeout ();
			while (!balloonManner.ReachedTarget () && !tm.TimedOut (6)) {
				yield return null;
			}
		}
	}

	IEnumerator PlayerExit(){
		// The second waypoint is a new empty object placed 3 units along the stand hook's negative
		// right axis, away from the point gimble walks to.
		Transform[] hks = new Transform[]{ Balloon ().transform.Find ("goIn"), new GameObject().transform};
		Transform st = SceneInfo.Current ().GetStandHook ("balloonSpot_mustBePresentInBalloonScenes");
		hks [1].position = st.position - st.right * 3;

		for (int i = 0; i < hks.Length; i++) {

			Player.instance.SetPathTarget (hks [i].position);

			Timeout tm = new Timeout ();
			while (!Player.instance.ReachedTarget () && !tm.TimedOut (6)) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// The player starts walking out first; half a second later gimble, if HookGimble set him, gets
	/// navigation back, walks out, and is re-hooked at the stand point.
	/// </summary>
	IEnumerator HumansExitBalloon () {

		StartCoroutine (PlayerExit ());

		yield return new WaitForSeconds (0.5f);

		if (balloonManner != null) {
			balloonManner.EnableNavAgent ();

			yield return StartCoroutine (NPCExit ());

			WorldEventChain.ManuallyHookNPC ("balloonSpot_mustBePresentInBalloonScenes", NPCName.gimble, true, false);
		}
	}

	/// <summary>
	/// Measures unscaled time from construction, so waits still expire when Time.timeScale is 0.
	/// Built at 10.0, TimedOut(6) becomes true once unscaledTime passes 16.0.
	/// </summary>
	class Timeout{
		float began;
		
		public Timeout(){
			began = Time.unscaledTime;
		}

		public bool TimedOut(float time){
			return Time.unscaledTime - began > time;
		}
	}

	/// <summary>
	/// Falls back to the FollowBaby on the ooblet's world object. Following stops before the
	/// destination is set, so the ooblet is not steered back toward the player. Once it has arrived
	/// or timed out, the ooblet is snapped to the stand point and parented to the balloon.
	/// </summary>
	IEnumerator OobletGetInBalloon(PlayerOoblet oob, Transform goIntoHere){

		FollowBaby fb = oob.followBaby;

		if (fb == null) {
			fb = oob.stats.oobletInWorld.GetComponent<FollowBaby> ();
		}

		fb.doFollow = false;

		fb.OC ().NavAgent ().SetDestination (goIntoHere.position);

		Timeout tm = new Timeout ();
		while (!fb.OC ().ReachedTarget () && !tm.TimedOut (6)) {
			yield return null;
		}

		fb.OC ().DisableForBeingMovedInCode();

		fb.transform.position = goIntoHere.position;
		fb.transform.parent = Balloon ().transform;
	}

	/// <summary>
	/// A null replacement means Balloon() uses this component's own balloon. Boarding waits for the
	/// player and ooblets, parents the player, optionally boards gimble, closes the door, and
	/// starts the climb. When toOverworld is true, it takes priority over toScene.
	/// </summary>
	public IEnumerator PlayerGetOnBoard(GameObject replacementBalloon = null, bool includingNPC = false, SceneTag toScene = SceneTag.notApplicable, bool toOverworld = false){
		repBalloon = replacementBalloon;

		GameManager.I ().TransitionState (GameManager.GameState.cutscene);
		OpenBalloonDoor ();

		yield return new WaitForSeconds (0.5f);

		Transform playerStand = Balloon ().transform.Find ("playerStand");
		Player.instance.SetPathTargetWithFixedOrientation (playerStand.position, playerStand.position + playerStand.forward);

		List<PlayerOoblet> followBabies = OobletManager.I ().GetCurrentFollowBabies ();

		for (int i = 0; i < followBabies.Count; i++) {
			
			// Each ooblet runs its own coroutine in parallel; the loop below checks on them.
			StartCoroutine (OobletGetInBalloon (followBabies [i], Balloon ().transform.Find ("oobletStand")));
		}

		Timeout tm = new Timeout ();
		// Ooblets count as boarded once OobletGetInBalloon has disabled their nav agent. The loop
		// ends when both the player and the ooblets are done, or after six seconds.
		while ((Player.instance.actionStatus != "navigationComplete" || !OobsAreCloseToPosition(followBabies)) && !tm.TimedOut (6)) {
			yield return null;
		}

		Player.instance.DisableForBeingMovedInCode (true, true);

		// Parented so the player rises with the balloon's tween.
		Player.instance.transform.parent = Balloon ().transform;

		if (includingNPC) {
			yield return StartCoroutine (NPCGetOnBoard ());
		}

		CloseBalloonDoor ();

		// The climb to balloonStart takes six seconds, but the scene load begins after waitTest1
		// seconds whether or not the tween has finished.
		Balloon ().transform.ZKpositionTo (balloonStart.position, 6).setEaseType (DataLibrary.Get ().easeTest1).start ();

		yield return new WaitForSeconds (DataLibrary.Get ().waitTest1);

		if (toOverworld) {
			
			GameManager.I ().sceneTransition = new SceneTransition (SceneTag.overworld, 0.4f, 0.4f, SceneTransition.TravelMode.balloonOverworld);
			GameManager.I ().sceneTransition.enterNormalMode = false;

			GameManager.I ().BeginLoadScene ();

		} else {

			// The balloon travel mode makes SceneLoaded in the destination scene return early.
			GameManager.I ().sceneTransition = new SceneTransition (toScene, 0.4f, 1f, SceneTransition.TravelMode.balloon);
			GameManager.I ().sceneTransition.enterNormalMode = false;

			GameManager.I ().BeginLoadScene ();
		}
	}

	/// <summary>
	/// Checks only that every ooblet's nav agent is disabled; an empty list returns true.
	/// </summary>
	bool OobsAreCloseToPosition(List<PlayerOoblet> oobs){

		for (int i = 0; i < oobs.Count; i++) {
		
			if (oobs [i].FollowBaby ().OC ().NavAgent ().enabled == true) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Reads gimble's controller directly, so gimble must already exist in the scene. He walks to
	/// goIn and then, one frame later, to npcStand; his agent is then disabled so that position and
	/// parent set in code hold.
	/// </summary>
	IEnumerator NPCGetOnBoard(){

		Debug.Log ("did ask gimble");

		NPCController npc = NPCController.Get (NPCName.gimble);
		Transform goIn = Balloon ().transform.Find ("goIn");
	
		npc.WalkToHere (goIn, true, true);

		Timeout tm = new Timeout ();
		while (!npc.ReachedTarget () && !tm.TimedOut (6)) {
			yield return null;
		}

		yield return null;

		npc.WalkToHere (NPCHook(), true, true);

		tm = new Timeout ();
		while (!npc.ReachedTarget () && !tm.TimedOut (6)) {
			yield return null;
		}

		npc.DisableNavAgent ();
		npc.transform.position = NPCHook().position;
		npc.transform.parent = NPCHook ();

		yield return null;
	}

	/// <summary>
	/// Looks up npcStand on whichever balloon Balloon() currently returns, including a replacement.
	/// </summary>
	public Transform NPCHook(){
		return Balloon ().transform.Find ("npcStand");
	}
}
