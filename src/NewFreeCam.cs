/*
 * Provides a debug free camera, turned on and off by holding hotbarUp and pressing hotbarDown.
 * Update adds Rewired axes to CameraLerp's current CameraSetting, scaled by unscaled delta time
 * and freeCamSpeed, so the camera keeps moving while game time is frozen. Static freeCamRunning
 * and frozen flags track the toggle and the time freeze. ToggleFreeCam creates the component on a
 * new GameObject, or unfreezes, restores camera defaults and destroys it. Freezing saves
 * GameManager's normalTimeScale and replaces it with 0, 0.25 or 0.5.
 */
using UnityEngine;

public class NewFreeCam : MonoBehaviour {

	public static bool freeCamRunning = false;
	public float freeCamSpeed = 20;

	private bool followingPlayer = false;
	private Rewired.Player controller;
	private bool recording = false;

	//debug
	private float debug_orientation = 0;

	public float lastKnownTimeScale;
	public float frozenTimeScale;
	public static bool 	frozen;

	/// <summary>
	/// The flag flips first, so turning on with no instance creates one, and turning off with an
	/// instance tears it down.
	/// </summary>
	public static void ToggleFreeCam(){
		Debug.Log("TOGGLE FREE CAM");
		freeCamRunning = !freeCamRunning;
        
		NewFreeCam cam = FindObjectOfType<NewFreeCam>();

		if (cam == null && freeCamRunning) {

			GameObject x = new GameObject();
			NewFreeCam newCam = x.AddComponent<NewFreeCam>();
		}
			
		if (cam != null && !freeCamRunning) {
            // Unfreezing before destroying restores the saved time scale, which is stored on the
            // instance being destroyed.
            if (frozen) {
                cam.ToggleFreeze();
            }

			CameraLerp.instance.DefaultState ();
			CameraLerp.instance.ChangeTargetToPlayer ();

			Destroy (cam.gameObject);
		}

		UI_QueuedAlert.NewAlert_B ((freeCamRunning == true) ? "enabled free cam!" : "disabled free cam!", 1.3f, false, 0 );
	}
		
	/// <summary>
	/// Caches Rewired player 0 on first use.
	/// </summary>
	public Rewired.Player Controller(){
		if (controller == null) {
			controller = Rewired.ReInput.players.GetPlayer (0);
		} 
		return controller;
	}

	/// <summary>
	/// True only in the frame hotbarDown is pressed while hotbarUp is held.
	/// </summary>
	public static bool ToggleCombo(Rewired.Player controller){
		return controller.GetButton ("hotbarUp") && controller.GetButtonDown ("hotbarDown");
	}
		
	void ToggleFollowPlayer(){
        followingPlayer = !followingPlayer;
        UI_QueuedAlert.NewAlert_B ((followingPlayer == true) ? "free cam following player" : "free cam static", 1.3f, false, 0 );

		// Following targets the player; static mode targets a new object left at the player's
		// current position.
		if (followingPlayer) {

			CameraLerp.instance.ChangeTargetToPlayer ();

		}

		if(!followingPlayer){

			GameObject tar = new GameObject ("newTarget");
			tar.transform.position = Player.instance.transform.position;
			CameraLerp.instance.ChangeTarget (tar.transform, true);
		}
	}
		
	void OnGUI(){
		if (!DeveloperSettings.Get ().allowOnGUIDebug) {
			return;
		}

		GUILayout.Box (debug_orientation.ToString ());
	}

	float UnscaledDeltaTime(){
		return Rewired.ReInput.time.unscaledDeltaTime;
	}

	void Update () {
		
		if (CameraLerp.instance.cameraSetting.HasBeenInstanced() == false) {
			CameraLerp.instance.cameraSetting = Instantiate (CameraLerp.instance.cameraSetting);	// fresh in ram
		}

        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            SetFrozenTo(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            SetFrozenTo(2);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            SetFrozenTo(3);
        }

        debug_orientation = Controller ().GetAxis ("freeCam_orientation");

        CameraSetting setting = CameraLerp.instance.cameraSetting;

        // Each axis adds axis × unscaled delta × speed; a full axis at 0.016 s and speed 20 adds
        // 0.32 per frame.
        setting.pitch += Controller ().GetAxis ("freeCam_pitch") * UnscaledDeltaTime () * freeCamSpeed;

        setting.orientation += Controller ().GetAxis ("freeCam_orientation") * UnscaledDeltaTime () * freeCamSpeed;
        // The orientation axis is applied to both orientation and the orientation offset from
        // target.
        setting.orientationOffsetFromTarget += Controller ().GetAxis ("freeCam_orientation") * UnscaledDeltaTime () * freeCamSpeed;
        setting.zoom += Controller ().GetAxis ("triggerAxis") * UnscaledDeltaTime () * freeCamSpeed;
        setting.twist += Controller ().GetAxis ("freeCam_roll") * UnscaledDeltaTime () * freeCamSpeed;

        // Pans along the camera's right vector flattened to horizontal, at a quarter of the speed.
        Vector3 move = Camera.main.transform.right;
		move.y = 0;
		setting.offset -= move * Controller ().GetAxis ("freeCam_pan") * UnscaledDeltaTime () * freeCamSpeed * 0.25f;

		// Held hotbar buttons raise or lower the offset at 0.4 × speed; pressing the toggle combo
		// also nudges it.
		if (Controller ().GetButton ("hotbarUp")) {
            setting.offset += Vector3.up * UnscaledDeltaTime() * freeCamSpeed * 0.4f;
		}

		if (Controller ().GetButton ("hotbarDown")) {
            setting.offset += Vector3.up * UnscaledDeltaTime() * freeCamSpeed * -1 * 0.4f;
		}

		// When called from here, the toggle turns the free cam off and destroys this object.
		if (NewFreeCam.ToggleCombo (Controller ())) {
			ToggleFreeCam ();
		}

		if (Controller ().GetButtonDown ("gamepad_yButton")) {
			ToggleFollowPlayer ();
		}

		if (Controller ().GetButtonDown ("freeCamSpeed++")) {
			SpeedInc ();
		}

		if (Controller ().GetButtonDown ("freeCamSpeed--")) {
			SpeedDec ();
		}

        if (Controller ().GetButtonDown("gamepad_dpad_up")) {
            ToggleFreeze();
        }
    }

    /// <summary>
    /// Freezing saves the current normalTimeScale before setting it to 0; unfreezing restores the
    /// saved value.
    /// </summary>
    void ToggleFreeze() {

        if (frozen) {
            GameManager.I().normalTimeScale = lastKnownTimeScale;
            frozen = false;
        }
        else {
            frozenTimeScale = 0;
            frozen = true;
            lastKnownTimeScale = GameManager.I().normalTimeScale;
            GameManager.I().normalTimeScale = frozenTimeScale;
        }
    }

    /// <summary>
    /// Has effect only while frozen: 1 sets 0, 2 sets 0.25 and 3 sets 0.5; any other value
    /// reapplies the current frozen scale.
    /// </summary>
    void SetFrozenTo(int val) {
        if (frozen == false) {
            return;
        }

        if (val == 1)
            frozenTimeScale = 0;

        if (val == 2)
            frozenTimeScale = 0.25f;

        if (val == 3)
            frozenTimeScale = 0.5f;

        GameManager.I().normalTimeScale = frozenTimeScale;
    }
    /// <summary>
    /// Steps by 1 while |speed| ≤ 5; above that it adds 5 and rounds to the nearest multiple of 5.
    /// For example, 20 becomes 25, and 7 becomes 12 → 2.4 → 2 → 10.
    /// </summary>
    void SpeedInc(){
		if (Mathf.Abs (freeCamSpeed) <= 5) {
			freeCamSpeed++;
		} else{
			freeCamSpeed+=5;
			freeCamSpeed /= 5;
			freeCamSpeed = Mathf.Round (freeCamSpeed);
			freeCamSpeed *= 5;

		}
		UIManager.I().GetPanel<UI_BetterLittleAlert>().Go ("freeCamSpeed = " + freeCamSpeed.ToString (), 50, "");
	}

	/// <summary>
	/// Mirrors SpeedInc: 20 becomes 15, and 6 becomes 1 → 0.2 → 0 → 0.
	/// </summary>
	void SpeedDec(){
		if (Mathf.Abs (freeCamSpeed) <= 5) {
			freeCamSpeed--;
		} else{
			freeCamSpeed-=5;
			freeCamSpeed /= 5;
			freeCamSpeed = Mathf.Round (freeCamSpeed);
			freeCamSpeed *= 5;

		}
		UIManager.I().GetPanel<UI_BetterLittleAlert>().Go ("freeCamSpeed = " + freeCamSpeed.ToString(), 50, "");
	}
}
