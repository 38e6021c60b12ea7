/*
 * Builds the changelog label once on Awake by joining the text of each changelog entry in order.
 */
using UnityEngine;
using TMPro;
public class UI_ChangeLog : MonoBehaviour
{

	public TMP_Text changelog;

	void Awake() {
		string txt = "";
		for (int i = 0; i < DeveloperSettings.Get().changeLog.Length; i++) {
			txt += DeveloperSettings.Get().changeLog[i].GetText();
		}
		changelog.text = txt;
	}
}
