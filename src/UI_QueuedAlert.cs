/*
 * Shows queued alerts one at a time from UIManager's alertQueue. Update starts AlertRoutine for
 * the head of the queue when none is running, and begins closing once alerts should not be shown.
 * The routine slides the box in, colours and sizes it, and writes the text. It counts time only
 * while alerting is allowed, then slides the box out, waits, and removes the alert. An alert that
 * had already begun is shown again at once, with no sound or slide-in, and keeps the time it had
 * already used.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;

public class UI_QueuedAlert : UI_Panel , IRecordInstance {
	

	public static UI_QueuedAlert instance;

	

	private bool alerting;

	public NumberLibrary.ColourPairing[] colors;

	public RectTransform container;


	public EaseType easeType1, easeType2;

	public float tweenTime1, tweenTime2;
	public float waitTime2;


	public float width = 300;
	public float heightPadding = 100;


	private NewScrollingText sc;
	
	
	

	public void RecordInstance() {
		instance = this;
	}


	/// <summary>
	/// Callers queue alerts through UIManager rather than this panel. The default duration is 1.3.
	/// </summary>
	public static Alert NewAlert_B(string alert, float duration = 1.3f, bool durationAsMultiplierOfMessageLength = false, int color = 0) {
		return UIManager.I().AlertWhenAppropriate(alert, duration, durationAsMultiplierOfMessageLength, color);
	}

	void Update() {
		if (closing) {
			return;
		}
		
		if (!ShouldAlert()) {
			BeginClose();
		}
		
		
		if (alerting) {
			return;
		}

		// The alerting flag keeps a second routine from starting while one is still running.
		if (UIManager.I().alertQueue.Count > 0) {
			StartCoroutine(AlertRoutine());
		}
	}

	/// <summary>
	/// Alerts are allowed only with no modal open, the game in its normal state, and a non-empty
	/// queue.
	/// </summary>
	public static bool ShouldAlert() {
		if (UIManager.I().modalOpen) {
			return false;
		}

		if (GameManager.I().currentState != GameManager.GameState.normal) {
			return false;
		}

		if (UIManager.I().alertQueue == null || UIManager.I().alertQueue.Count == 0) {
			return false;
		}

		return true;
	}

	
	
	IEnumerator AlertRoutine() {
		// The alert stays at the head of the queue until the end of the routine, so the head is
		// what resumes later.
		var alert = UIManager.I().alertQueue[0];
		
		bool alreadyBegan = false;
		
		if (alert.began) {
			alreadyBegan = true;
		}
		
		alert.began = true;

		PlaySound(alert, alreadyBegan);

		alerting = true;


		container.anchoredPosition = new Vector2(0, 144);



		if (!alreadyBegan) {
			container.ZKanchoredPositionTo(new Vector2(0, -112), tweenTime1).setEaseType(easeType1).start();
		}
		else {
			container.anchoredPosition = new Vector2(0, -112);
		}


		container.GetComponent<UnityEngine.UI.Image>().color = alert.colour.A;
		container.Find("bg").GetComponent<UnityEngine.UI.Image>().color = alert.colour.B;



		CalculateHeight(alert.msg);
		
		ScrollingText().GetComponent<TMPro.TMP_Text>().color = alert.colour.C;

		

		if (!alreadyBegan) {
			ScrollingText().BeginWrite(UIManager.I().alertQueue[0].msg);
		}
		else {
			ScrollingText().WriteFinished(UIManager.I().alertQueue[0].msg);
		}




		// Time counts only while ShouldAlert holds, so a modal opening pauses the countdown
		// without losing progress.
		while (alert.durationSoFar < alert.duration) {
			if (ShouldAlert()) {
				alert.durationSoFar += Time.deltaTime;
			}
			yield return null;
		}


		container.ZKanchoredPositionTo(new Vector2(0, 144), tweenTime2).setEaseType(easeType2).start();


		yield return new WaitForSeconds(waitTime2);


		UIManager.I().alertQueue.Remove(alert);

		alerting = false;
	}

	private void PlaySound(Alert alert, bool alreadyBegan) {
		if (!alreadyBegan) {
			if (alert.sound != null) {
				AudioManager.I().PlaySequence(alert.sound);
			}
			else {
				AudioManager.I().PlaySequence(AudioLibrary.Get().genericAlert);
			}
		}
	}


	NewScrollingText ScrollingText() {
		if (sc != null) {
			return sc;
		}

		sc = GetComponentInChildren<NewScrollingText>();
		return sc;
	}
	
	

	/// <summary>
	/// The box width is fixed, and its height is the text height plus padding. For example, text 60
	/// tall with the default padding of 100 gives 300 by 160.
	/// </summary>
	public void CalculateHeight(string text) {
		float stheight = ScrollingText().CalculateHeight(text).y;


		var theSize = new Vector2(width, stheight + heightPadding);
	
		GetComponentInChildren<WobbleDriver>().OverrideDims(theSize);
	}


	[System.Serializable]
	public class Alert {
		public string msg;
		public float duration;
		public float durationSoFar;

		public NumberLibrary.ColourPairing colour;

		public bool began;

		public AudioSequence sound;



		/// <summary>
		/// Returns the same alert so a sound can be added inline when the alert is created.
		/// </summary>
		public Alert AddSound(AudioSequence clip) {
			sound = clip;
			return this;
		}


		public Alert(string a, float d, NumberLibrary.ColourPairing cp) {
			colour = cp;
			msg = a;
			duration = d;
			durationSoFar = 0;
		}
	}
}
