/*
 * Short-lived tip that shows a message and closes itself after a timeout. Init places it at the
 * currently selected UI object, or at the centre, and can play the error sound.
 * Init_CenterOfScreen always centres it and plays no sound. Both go through Init_Generic, which
 * picks a wrapping long layout or a non-wrapping short layout, tunes NewNewTest, sets the text and
 * starts the close timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// 2 inits, 2 options for length
public class UI_ErrorTip : UI_Panel, IRecordInstance
{
	public static UI_ErrorTip instance;
	public ContainedText textContainer;

	public void RecordInstance()
	{
		instance = this;
	}

	private void LongSentence()
    {
		textContainer.vertical = true;
		textContainer.container.sizeDelta = new Vector2(600f, 100f);

		textContainer.textComponent.enableWordWrapping = true;
	}

	private void ShortSentence()
    {
		textContainer.vertical = false;
		textContainer.container.sizeDelta = new Vector2(100f, 60f);

		textContainer.textComponent.enableWordWrapping = false;
	}

    /// <summary>
    /// Centres after Init_Generic so that this position is the one kept.
    /// </summary>
    public void Init_CenterOfScreen(string msg, bool longSentence = false, int time = -1)
    {
        Init_Generic(msg, time, longSentence);

        // center
        textContainer.container.anchoredPosition = new Vector2(0f, 0f);
    }

	/// <summary>
	/// With a selection it moves to that object's world position, then sets z to -1200 while
	/// keeping the anchored x and y.
	/// </summary>
	private void PositionToLastSelected()
    {
		// only works during nav mode lol
        GameObject sel = InputController.I().GetEventSystem().currentSelectedGameObject;
		
		if(sel != null)
        {
			textContainer.transform.position = sel.transform.position;

			Vector3 anchor = textContainer.transform.GetRTransform().anchoredPosition3D;
			textContainer.transform.GetRTransform().anchoredPosition3D = new Vector3(anchor.x, anchor.y, -1200f);
		}
        else
        {
			// just center lol
			textContainer.container.anchoredPosition = new Vector2(0f, 0f);
		}
    }

	public void Init(string msg, int overrideTimeoutInSeconds = -1, bool longSentence = false, bool playGenericSound = true)
    {
        Init_Generic(msg, overrideTimeoutInSeconds, longSentence);
		PositionToLastSelected();

		if(playGenericSound)
			AudioManager.I().PlaySequence(AudioLibrary.Get().genericErrorTip);
	} // end method

	private void Init_Generic(string msg, int overrideTimeoutInSeconds, bool longSentence)
    {
		// Long messages use zMultiplier 1 and ySpeed 20; short ones use 2 and 50.
		GetComponentInChildren<NewNewTest>().zMultiplier = longSentence ? 1f : 2f;
		GetComponentInChildren<NewNewTest>().ySpeed = longSentence ? 20f : 50f;

		if (longSentence)
        {
			LongSentence();
        }
        else
        {
			ShortSentence();
        }

		textContainer.SetText(msg);
		// -1 means the default of 0.75 s; any other value is used in seconds, e.g. 4 gives 4 s.
		StartCoroutine(EndRoutine(overrideTimeoutInSeconds == -1 ? 0.75f : overrideTimeoutInSeconds));
	}

	private IEnumerator EndRoutine(float timeOut)
    {
		// Real time, so the tip still closes while the time scale is zero.
		yield return new WaitForSecondsRealtime(timeOut);
		BeginClose();
    }
}
