/*
 * Spawns a fix-up deposit on the farm while active. Opening it when available starts the project
 * and then opens that deposit's panel.
 */
using UnityEngine;

public class TP_EventHandler_HouseFixUp : TP_EventHandler
{
	public override void SceneLoaded(SceneTag scene)
	{
		if (state.IsActive() && scene == SceneTag.playerFarm)
		{
			GameObject.Instantiate(UnlockLibrary.Get().fixUpHouse).GetComponent<DepositTest>().Init(state);
		}
	}
	/// <summary>
	/// Static and set just before subscribing, so the begin callback has the opened deposit to pass
	/// on.
	/// </summary>
	static DepositTest dpCache;

	public void BeginThisProjectAndOpenDeposit()
	{
		base.OpenedIngredientUI(dpCache);
		state.Begin();
		state.MarkAsSeen(false);
	}
	public override void OpenedIngredientUI(DepositTest dp)
	{
		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				dpCache = dp;
				UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, dp.transform);
				UI_TinstleTaskInitiate.instance.action += BeginThisProjectAndOpenDeposit;
				break;

			default:
				base.OpenedIngredientUI(dp);
				break;
		}
	}
}
