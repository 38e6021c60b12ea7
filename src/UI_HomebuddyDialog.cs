/*
 * Runs a cutscene-style prompt asking whether a home ooblet should join the player's follow
 * babies. Init saves the camera target and setting, zooms in on the ooblet, enters the cutscene
 * state and toggles the player's renderers. Cancel undoes each of these and sends the ooblet back
 * to its needTarget state. Yes runs the join check and cancels only when it succeeds.
 */
using UnityEngine;

public class UI_HomebuddyDialog : UI_Panel, IRecordInstance {
	public static UI_HomebuddyDialog instance;
	public TMPro.TMP_Text[] text;

	public RectTransform box;

	private Transform originaltarget;
	private CameraSetting originalsetting;

	private OobletBehaviour ooblet;

	public GameObject msg;
	public AltButtonJuice2 joinBtn;
	public RectTransform container;
	public TMPro.TMP_Text msg_text;
	public float offsetIfTooSad;

	public void RecordInstance() {
		instance = this;
	}

	public void Init(OobletBehaviour oob) {
		ooblet = oob;

		originaltarget = CameraLerp.instance.cameraTarget;
		originalsetting = CameraLerp.instance.cameraSetting;
		CameraLerp.instance.ChangeTarget(oob.transform);
		CameraLerp.instance.SwitchState("cutsceneZommedInCam3");
		text[0].text = oob.Stats().oobletType.species.ToString();
		text[1].text = text[0].text;

		GameManager.I().TransitionState(GameManager.GameState.cutscene, 0f);

		// Toggled here and again in Cancel, so the two calls must stay paired.
		Player.instance.ToggleRenderers();

		CameraLerp.instance.InstantSnapToState();
	}

	public void Yes() {
		if (JoinEntourage(ooblet.Stats()))
			Cancel();
	}

	public void Cancel() {
		// The ooblet may be either kind; whichever cast succeeds is sent back to needTarget.
		var afterSad2Happy = ooblet as HomeBuddy;
		var afterSad2Happy_byForce = ooblet as DepositedOoblet;

		Player.instance.ToggleRenderers();

		if (afterSad2Happy != null)
			afterSad2Happy.state = HomeBuddy.oobstate.needTarget;
		if (afterSad2Happy_byForce != null)
			afterSad2Happy_byForce.EnterState(DepositedOoblet.State.needTarget);

		CameraLerp.instance.ChangeTarget(originaltarget);
		CameraLerp.instance.SwitchState(originalsetting);

		GameManager.I().TransitionState(GameManager.GameState.normal, 0f);

		BeginClose();
	}

	private string PossessiveFormOobletName() {
		string type = ooblet.Stats().oobletType.visualName;
		// Names ending in a lowercase s get only an apostrophe: "Cats" becomes "Cats'", while
		// "Dog" becomes "Dog's".
		string answer = type[type.Length - 1] == "s"[0] ? "'" : "'s";
		answer = type + answer;
		answer = GraphicsLibrary.Get().HighlightRichText(answer);
		return answer;
	}

	public static bool JoinEntourage(OobletStats ooblet) {
		var p = OobletManager.I().GetPlayerOobletByStats(ooblet);

		bool canJoinOrNot = true;
		string error = "";
		int maxFollowers = 8;

		// With eight or more follow babies, the join is refused and an error tip shows the
		// highlighted limit.
		if (OobletManager.I().NumberOfFollowBabies(false) >= maxFollowers) {
			canJoinOrNot = false;

			error = "you can't have more than entsize follow babies right now!";
			error = error.Replace("entsize", GraphicsLibrary.Get().HighlightRichText(maxFollowers.ToString()));
		}

		//Spawn entourage member

		if (canJoinOrNot) {
			// A player ooblet is created only when none exists yet for these stats.
			if (p == null) {
				OobletManager.I().MakePlayerOoblet_Existing(ooblet);
			}

			ooblet.OC().BecomeFollowBaby().Init(true, Player.instance);

			ooblet.RemoveFromWildlands();
		} else {
			UIManager.I().GetPanel<UI_ErrorTip>().Init(error, 4, true, true);
		}

		// Yes relies on this result, so the dialog stays open when the join is refused.
		return canJoinOrNot;
	}

	public void Update() {
		if (closing)
			return;

		if (InputController.I().CancelBtn())
			Cancel();
	}
}
