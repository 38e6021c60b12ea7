/*
 * A credits panel that starts closing when the cancel button is pressed, and ignores input while
 * it is already closing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class UI_Credits : UI_Panel, IRecordInstance
{
  public static UI_Credits instance;
  public void RecordInstance() {instance = this;}

  public void Update() {
	  if (closing) { return; }
	  if (InputController.I().CancelBtn()) {
		  BeginClose();
	  }
  }
}
