/*
 * Turns a TMP label into a clickable link: a transparent Image catches pointer events, hovering
 * recolours the marked span and selects the object, and a click raises clickDelegate to any
 * subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class CustomHyperlink : MonoBehaviour
{
	public event CustomHyperlink.ClickDelegate clickDelegate;

	private void Awake()
	{
		// Alpha 0 keeps the Image invisible while it still receives the pointer events registered
		// below.
		base.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		// Caches the authored text with its custom <u=1> tags; Off and Over rebuild from this
		// copy, because after the first call the label no longer contains those tags.
		this.srcText = this.text.text;
		AltButtonJuice2.AddUIEvent(new Action<BaseEventData>(this.MouseIsOver), EventTriggerType.PointerEnter, base.gameObject);
		AltButtonJuice2.AddUIEvent(new Action<BaseEventData>(this.MouseIsNotOver), EventTriggerType.PointerExit, base.gameObject);
		AltButtonJuice2.AddUIEvent(new Action<BaseEventData>(this.Click), EventTriggerType.PointerClick, base.gameObject);
		this.Off();
	}

	private void MouseIsOver(BaseEventData eventData)
	{
		this.Over();
		InputController.I().SelectThis(base.gameObject);
	}

	private void MouseIsNotOver(BaseEventData eventData)
	{
		this.Off();
		InputController.I().SelectThis(null);
	}

	private void Click(BaseEventData eventData)
	{
		if (this.clickDelegate != null)
		{
			this.clickDelegate();
		}
	}

	public void Off()
	{
		string text = this.srcText.Replace("<u=1>", "<color=#6F6AF6><u>");
		text = text.Replace("</u=1>", "</u></color>");
		this.text.text = text;
	}

	public void Over()
	{
		string text = this.srcText.Replace("<u=1>", "<color=#AC50DB><u>");
		text = text.Replace("</u=1>", "</u></color>");
		this.text.text = text;
	}

	public TMP_Text text;

	public int hyperLinkID;

	private string srcText = "";

	public delegate void ClickDelegate();
}
