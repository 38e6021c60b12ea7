/*
 * Confirmation panel shown before play starts. Start writes the inventory's player name into every
 * name label and renders the third label in rainbow text. BeginGame sets up the starting scenario,
 * enters the game state and loads the first scene with music off. The cancel button closes the
 * panel and reopens the player creator.
 */
using UnityEngine;

public class UI_PreviewCharacter : UI_Panel , IRecordInstance {
	public static UI_PreviewCharacter instance;
	public TMPro.TMP_Text[] playerName;

	public const bool doGiveOobletNow = false;

	

	public void RecordInstance() {
		instance = this;
	}


	void Start() {
		foreach (var vv in playerName) {
			vv.text = InventoryManager.I().playerName;
		}

		RainbowText.RenderRainbowText(GraphicsLibrary.Get().rainbowText,playerName[2]);
	}

	void Update() {
		if (InputController.I().CancelBtn()) {
			GoBack();
		}
	}

	private bool done;

	public void BeginGame() {
		// The done flag makes BeginGame act at most once, and the call is ignored while the panel
		// is opening or closing.
		if(done){return;}
		if(opening || closing){return;}
		StartingScenario.Get().Initialize();
		MetaManager.I().EnterState(MetaManager.MetaManagerState.game);
		
		GameManager.I().sceneTransition = new SceneTransition(SceneTag.newBadgetown_whitebox , 0.4f,0.4f,SceneTransition.TravelMode.walk);
		GameManager.I().sceneTransition.doPlayMusic = false;
		GameManager.I().BeginLoadScene();
		
		done = true;
		
		
		BeginClose();
	}


	public void GoBack() {
		BeginClose();
		UIManager.I().GetPanel<UI_PlayerCreator>();
	}
	
	
}
