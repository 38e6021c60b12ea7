/*
 * Shows a token machine's prize cells, the player's token count and a get button. Init animates
 * the cells in and disables the button when the player lacks tokens or a free inventory cell. Get
 * checks both again, consumes the cost, asks the machine to hand out a prize and closes.
 * Cancelling closes the panel and calls the machine's Exit.
 */
using Prime31.ZestKit;
using UnityEngine;

public class UI_Gotsapon : UI_Panel, IRecordInstance {
	public static UI_Gotsapon instance;

	private Gotsapon g;

	public AltButtonJuice2 getButton;

	public GameObject[] cells;
	public float animationTime = .2f;
	public float animationDelay = .1f;
	public Prime31.ZestKit.EaseType animationEase;

	public RenderUIMesh gummiesIcon;
	public TMPro.TMP_Text playerMoney;

	/// <summary>
	/// Token cost of one draw, compared against the player's inventory count.
	/// </summary>
	public const int numberOfTokens = 1;

	public void RecordInstance() {
		instance = this;
	}

	public void Init(Gotsapon got) {
		g = got;

		if (numberOfTokens > NumberOfTokens())
			getButton.Disable();
		if (InventoryManager.PlayerInv().NumberOfEmptyCells() < 1)
			getButton.Disable();

		for (int i = 0; i < cells.Length; i++) {
			cells[i].transform.localScale = Vector3.zero;
			// Cell 0 pops in last, after eight delay steps. With the default delay of 0.1 it waits
			// 0.8 seconds, while cell 3 waits 0.3.
			cells[i]
				.transform
				.ZKlocalScaleTo(Vector3.one, animationTime)
				.setIsTimeScaleIndependent()
				.setEaseType(animationEase)
				.setDelay(i == 0 ? 8f * animationDelay : i * animationDelay)
				.start();

			var RenderUIMesh =
				cells[i].transform.Find("icon").GetComponent<RenderUIMesh>();
			RenderUIMesh.Render(
				g.possibleItems[i].GetMesh(),
				GraphicsLibrary.Get().biggerSwatch
			);

			foreach (var t in cells[i].transform.GetComponentsInChildren<TMPro.TMP_Text>()) {
				// Only the first cell's labels get the rare wording; the other cells show just the
				// item name.
				string answer = i == 0
					? "super rare\nobjectName\nwoah!"
					: "objectName";

				t.text = answer.Replace("objectName", g.possibleItems[i].DisplayName());
			}
		}

		var tokenItemType =
			FullItemLibrary
				.Get()
				.GetItem(
					"GotsaponToken"
				);

		gummiesIcon.Render(tokenItemType.mesh, GraphicsLibrary.Get().biggerSwatch);

		int playerHas = InventoryManager.PlayerInv().HowManyOfThis(tokenItemType);
		playerMoney.text = "x tokens".Replace("x", playerHas.ToString());
	}

	public override void OnPanelIsClosing() {
		foreach (var render in GetComponentsInChildren<RenderUIMesh>()) {
			render.End(0.05f);
		}
	}

	public int NumberOfTokens() {
		return InventoryManager.PlayerInv().HowManyOfThis(FullItemLibrary.Get().GetItem("GotsaponToken"));
	}

	public void Get() {
		if (NumberOfTokens() < numberOfTokens) {
			UIManager.I().GetPanel<UI_InfoDialog>().ShowText("You don't have any tokens!");
			return;
		}

		if (InventoryManager.PlayerInv().NumberOfEmptyCells() < 1) {
			UIManager.I().GetPanel<UI_InfoDialog>().ShowText("Your inventory is full!");
			return;
		}

		// The token is removed only after both checks pass, and before Gimme runs.
		InventoryManager
			.PlayerInv()
			.ConsumeThis(FullItemLibrary.Get().GetItem("GotsaponToken"), numberOfTokens);
		g.Gimme();
		BeginClose();
	}

	void Update() {
		if (closing)
			return;

		// Cancel closes the panel and then calls the machine's Exit; no token is consumed on this
		// path.
		if (InputController.I().CancelBtn()) {
			BeginClose();
			g.Exit();
		}
	}
}
