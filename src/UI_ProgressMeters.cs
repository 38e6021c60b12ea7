/*
 * Draws a floating progress meter over each registered placed item, following it on screen. Items
 * register through MeImHere, which grows the meter list so that meter i always belongs to item i.
 * Each frame, Update moves every meter to its item's screen position and updates its fill, output
 * count and output sprite. A meter is hidden when its item is gone or holds no input and no
 * output.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ProgressMeters : UI_Panel , IRecordInstance {
	public static UI_ProgressMeters instance;
	public UI_List meters;
	private List<PlacedItemInteractor> piis;
	public Vector3 worldOffset;
	public Vector3 screenOffset;
	public Canvas canvas;

	private Camera cam;

	/// <summary>
	/// The list is created on the first registration, and the meter count is resized to match the
	/// item count each time.
	/// </summary>
	public void MeImHere(PlacedItemInteractor pii) {
		if (piis == null) {
			piis = new List<PlacedItemInteractor>();
		}

		piis.Add(pii);
		meters.ResizeTo(piis.Count);
	}

	private void Update() {
		if (piis == null) {
			return;
		}
		bool anyNull = false;
		for (int i = 0; i < piis.Count; i++) {
			// A destroyed item compares equal to null here, so its meter is hidden and the loop
			// moves on to the next item.
			if (piis[i] == null) {
				anyNull = true;
				meters.items[i].gameObject.SetActive(false);
				continue;
			}
			MeterUpdate((RectTransform)meters.items[i].transform, piis[i]);
		}

		if (anyNull) {
			RefreshList();
		}
		
	}


	private void MeterUpdate(RectTransform meterRoot, PlacedItemInteractor pii) {
		bool enable = true;
		// The meter is shown only when the item has a processor that holds input or output.
		if (pii == null || pii.pwi2 == null || (pii.pwi2.InputEmpty() && pii.pwi2.OutputEmpty())) {
			enable = false;
		}
		meterRoot.gameObject.SetActive(enable);
		if (!enable) {
			return;
		}
		
		
		// The screen point is divided by the canvas scale factor and then offset. For example, a
		// screen point of (800,450) on a canvas with scale 2 gives (400,225) plus screenOffset.
		// The z value is dropped when the result is assigned to anchoredPosition.
		meterRoot.anchoredPosition = ScreenPosition(pii.transform.position + worldOffset) / canvas.scaleFactor + screenOffset;


		UI_LinearMeter meterScript = meterRoot.transform.Find("meter/meter").GetComponent<UI_LinearMeter>();
		float toVal = pii.pwi2.processor_progress;
		
		
		// Progress above 0.01 goes through SetValues, while 0.01 or less goes through HardSet. So
		// a processor back at 0 uses HardSet.
		if (toVal > 0.01f) {
			meterScript.SetValues(toVal, 1f);
		}
		else {
			meterScript.HardSet(toVal, 1f);
		}


		// The amount label appears only when output exists. The output sprite is greyed out while
		// output is empty.
		meterRoot.transform.Find("meter/processorStuff/amt").gameObject.SetActive(!pii.pwi2.OutputEmpty());

		meterRoot.transform.Find("meter/processorStuff/amt").GetComponentInChildren<TMPro.TMP_Text>(true).text =
			pii.pwi2.OutputEmpty() ? "0" : pii.pwi2.processor_outputItems.amount.ToString();

		meterRoot.transform.Find("meter/processorStuff/sprite").GetComponent<UnityEngine.UI.Image>().sprite = UI_Processor.OutputOf(pii.pwi2)
			.sprite;
		
		GraphicsLibrary.GreyOut(meterRoot.transform.Find("meter/processorStuff/sprite").gameObject,pii.pwi2.OutputEmpty(),true,false);
		
	}


	private void RefreshList() {
		
	}
	
	public void RecordInstance() {
		instance = this;
	}
	
	private Vector3 ScreenPosition(Vector3 worldPosition) {
		if (!cam) {
			cam = Camera.main;
		}


		// If no main camera exists, the meter is placed at the origin instead of failing.
		if (!cam) {
			return new Vector3(0, 0, 0);
		}

		return cam.WorldToScreenPoint(worldPosition);
	}
	
	
}
