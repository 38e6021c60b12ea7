/*
 * Puts the version string into the welcome text on Awake.
 */
using UnityEngine;
using TMPro;

public class UI_DevNews : UI_Panel, IRecordInstance
{
	public static UI_DevNews instance;

	public TMP_Text welcome;

	public void RecordInstance()
	{
		instance = this;
	}

	private void Awake()
    {
		welcome.text = DeveloperSettings.Get().VersionString(false, true);
    }
}
