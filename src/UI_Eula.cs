/*
 * End-user licence panel. OpenIfNeverAgreed opens it unless the save table of contents is loaded
 * and records agreement. ApplyText converts highlight tags in the text asset to rich text. Agree
 * stores the flag, writes the table of contents file and closes. Disagree shows a centred long
 * error tip for 4 seconds and leaves the panel open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using OobSave;

public class UI_Eula : UI_Panel, IRecordInstance
{
	public static UI_Eula instance;
	public TMP_Text t;
	public TextAsset eulaText;

	public void RecordInstance()
	{
		instance = this;
	}

	public static void OpenIfNeverAgreed()
	{
		// If the table of contents is not loaded, the panel opens whatever the stored flag says.
		if(OobletsTOCHolder.Loaded() && OobletsTOC.Get().eulaAgreed)
        {
			// do nothing
        }
        else
        {
			UIManager.I().GetPanel<UI_Eula>();
        }
	}

	public void ApplyText()
    {
        t.text = EulaText();
    }

    /// <summary>
    /// e.g. "[hl]Note[/hl]" becomes "&lt;b&gt;&lt;color=#FF5533&gt;Note&lt;/b&gt;&lt;/color&gt;".
    /// </summary>
    private string EulaText()
    {
		// parse highlights
		return eulaText.text
			.Replace("[hl]", "<b><color=#FF5533>")
			.Replace("[/hl]", "</b></color>")
			.Replace("[hl2]", "<i><color=#C65887>")
			.Replace("[/hl2]", "</i></color>");
    }

    public void Agree()
    {
		OobletsTOC.Get().eulaAgreed = true;
		// Written to disk before closing so the agreement persists.
		NewSaveManager.WriteFile_TOC();
		BeginClose();
    }

	public void Disagree()
    {
		UIManager.I().GetPanel<UI_ErrorTip>().Init_CenterOfScreen("To play Ooblets, you must read and agree to the End User License Agreement. If you don't wish to agree, please close the application.", true, 4);
    }
}
