/*
 * Plays a timed intro over a boat, fading in two captions and then four groups of text lines
 * between fixed camera settings. Each wait ends on a timeout or on a confirm or left click, so the
 * player can skip ahead. The sequence ends by calling Jump and then End on the scene's
 * NewBoatCutscene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using Prime31.ZestKit;
public class UI_BoatCutscene : UI_Panel
{
	public CanvasGroup text1, text2;
	public CameraSetting cs1, cs2, cs3, cs4;

	public CanvasGroup confirmBtn;
	public TMP_Text[] textA;
	public TMP_Text[] textB;
	public TMP_Text[] textC;
	public TMP_Text[] textD;

	public const bool showIcon = false;

	void Awake() {
		text1.alpha = 0;
		text2.alpha = 0;
	}
	
	/// <summary>
	/// The first camera's animation stays off until text A is gone, and is then enabled to move the
	/// shot.
	/// </summary>
	public void Play(Transform boat) {
		CameraLerp.instance.ChangeTarget(boat, false);
		cs1.cameraAnimation.enabled = false;
		Cam(cs1);
		text1.alpha = 0;
		text2.alpha = 0;
		StartCoroutine(PlayRoutine());
	}

	void Cam(CameraSetting cs) {
		CameraLerp.instance.SwitchState(cs);
		// Snaps straight to the new camera setting instead of lerping.
		CameraLerp.instance.InstantSnapToState();
	}

	IEnumerator PlayRoutine() {
		yield return new WaitForSeconds(1.5f);
		// fade in 1
		text1.ZKalphaTo(1,0.5f).setEaseType(EaseType.Linear).start();
		// wait
		yield return StartCoroutine(WaitForConfirmOrTimeOut());
		// fade in 2
		text2.ZKalphaTo(1,0.5f).setEaseType(EaseType.Linear).start();
		// wait
		yield return StartCoroutine(WaitForConfirmOrTimeOut());
		// show text A
		yield return StartCoroutine(ShowTextGroups(textA));
		// turn off texts
		text1.ZKalphaTo(0,0.5f).setEaseType(EaseType.Linear).start();
		text2.ZKalphaTo(0,0.5f).setEaseType(EaseType.Linear).start();
		yield return new WaitForSeconds(0.5f);
		//anim cam
		cs1.cameraAnimation.enabled = true;
		// wait
		yield return new WaitForSeconds(1.5f);
		// show text B
		yield return StartCoroutine(ShowTextGroups(textB));
		yield return new WaitForSeconds(1);
		Cam(cs2);
		yield return StartCoroutine(ShowTextGroups(textC));
		yield return new WaitForSeconds(1);
		Cam(cs3);
		yield return StartCoroutine(ShowTextGroups(textD));
		yield return new WaitForSeconds(1);

		// end		
		FindObjectOfType<NewBoatCutscene>().Jump();
		Cam(cs4);
		yield return new WaitForSeconds(5);
		UI_AnimatedLogo.CloseIfInstanced();
		FindObjectOfType<NewBoatCutscene>().End();
	}

	IEnumerator ShowTextGroups(TMP_Text[] texts) {
		yield return new WaitForSeconds(2);
		for (int i = 0; i < texts.Length; i++) {
			// show text, then wait for confirm or time out
			StartCoroutine(FadeInText(texts[i]));
			// Every line but the last waits the default 2 seconds; the last waits 8 seconds.
			if (i != texts.Length-1) {
				yield return StartCoroutine(WaitForConfirmOrTimeOut());
			} else {
				yield return StartCoroutine(WaitForConfirmOrTimeOut(8));
			}
		}
		// then fade whole group
		texts[0].transform.parent.GetComponent<CanvasGroup>().ZKalphaTo(0,0.5f).setEaseType(EaseType.Linear).start();
	}

	IEnumerator FadeInText(TMP_Text text) {
		CanvasGroup cg = text.GetComponent<CanvasGroup>();
		cg.alpha = 0;
		var tween = cg.ZKalphaTo(1,0.5f);
		tween.setEaseType(EaseType.Linear);
		tween.start();
		while (tween.isRunning()) {
			yield return null;
		}
	}
	IEnumerator WaitForConfirmOrTimeOut(float time = 2) {
		float startTime = Time.time;
		// The short delay keeps the press that ended the previous wait from ending this one at
		// once; it counts toward the timeout because startTime is taken first.
		yield return new WaitForSeconds(0.1f);
		while (Time.time < startTime + time && !InputController.I().ConfirmButton() && !InputController.I().LeftClickDown()) {
			yield return null;
		}
	}
}
