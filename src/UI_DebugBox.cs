/*
 * Debug command panel. Init lists the command names as buttons. Submitting "randomOoblet" spawns a
 * common chickadingding baby to follow the player; any other name shows an "unknown" error tip,
 * and the panel closes either way. Cancel closes it unless a newer modal sits above it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_DebugBox : UI_Panel, IRecordInstance
{
	public static UI_DebugBox instance;
	public ListBehaviourHandler lbh;

	List<string> commands;
	public void RecordInstance()
	{
		instance = this;
	}

	private void Awake()
	{
		// The generic modal opened here is closed again in OnPanelIsClosing.
		UIManager.I().GetPanel<UI_GenericModal>(null, 3);
	}

	public override void OnPanelIsClosing()
	{
		UI_GenericModal.CloseIfInstanced();
	}

	/// <summary>
	/// Delegates are added before FillList so that rows render and submit through this panel.
	/// </summary>
	public void Init()
	{
		commands = new List<string>();
		commands.Add("randomOoblet");

		lbh.renderDelegate += RenderCommand;
		lbh.submitDelegate += SubmitCommand;
		lbh.FillList(commands.Count);
	}

	private void RenderCommand(int index, Transform root)
	{
		string cmd = commands[index];
		root.Find("btn/text").GetComponent<TMP_Text>().text = cmd;
	}

	private void SubmitCommand(int index, Transform root)
	{
		string cmd = commands[index];
		if (cmd == "randomOoblet")
		{
			OobletManager.I().RandomFollowBaby(false, OobletSpecies.chickadingding, OobletSpeciesData.SpeciesVariation.Rarity.common, -1);
		}
        else
        {
			UIManager.I().GetPanel<UI_ErrorTip>(null, 0).Init("unknown");
        }

		BeginClose();
	}

	void Update()
    {
		if (closing) return;
		// Keeps cancel from closing this panel while a later modal is open.
		if (UIManager.I().NewerModalsExist(this)) return;

		if(InputController.I().CancelBtn())
        {
			BeginClose();
        }
    }
}
