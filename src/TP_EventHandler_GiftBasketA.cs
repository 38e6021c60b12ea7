/*
 * Runs a deposit project in the town whose box also starts it. Opening the box while available
 * shows the initiate panel subscribed to Begin; any other status shows the ingredient panel.
 * Activation plays an intro and marks the state seen, completion plays an outro, and
 * TriggerOtherProjects schedules the second basket three days later.
 */
using UnityEngine;

public class TP_EventHandler_GiftBasketA : TP_EventHandler
{
	public override void OpenedIngredientUI(DepositTest dp)
	{
		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, dp.transform);
				UI_TinstleTaskInitiate.instance.action += state.Begin;
				break;

			default:
				base.OpenedIngredientUI(dp);
				break;
		}
	}
	public override void TriggerOtherProjects()
	{
		var basketB = TownProjectState.Get(TownProjects.TownProjectTag.giftBasketB, true);
		basketB.TriggerInXDays(3);
	}
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().giftBasketA_cutscene1);
		state.MarkAsSeen(false);
	}
	void SpawnBox()
	{
		GameObject.Instantiate(UnlockLibrary.Get().giftBasketA).GetComponent<DepositTest>().Init(state);
	}
	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().giftBasketA_cutscene2);
	}
	public override void SceneLoaded(SceneTag scene)
	{
		if (scene == SceneTag.newBadgetown_whitebox)
		{
			if (state.IsActive())
				SpawnBox();
		}
	}
}
