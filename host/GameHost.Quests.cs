// The root objects the quest board and clubhouse jobs find in their scenes.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown's order board, beside the spot where Meed's schedule stands her by the board, and
	// the Mossprouts clubhouse's door east of the cafe's.
	static void BadgetownQuestBoard()
	{
		var board = Inactive("questBoard", new Vector3(-3f, 0f, 7.5f));
		Interactive(board, AddSceneComponent<Temp_QuestBoard>(board));
		TownDoor("door_mossprouts", new Vector3(6f, 0f, -3.5f), SceneTag.mossprouts);
	}

	// The Mossprouts clubhouse: camera rig, scene data with the entrance from Badgetown, the door
	// back out and the club's todoozie board across the room.
	static void BuildMossproutsClubhouse()
	{
		TownInterior(SceneTag.mossprouts, "CameraSettings/Badgetown", -4f);
		MossproutsShelf();

		var board = Inactive("clubhouseQuests", new Vector3(0f, 0f, 2f));
		var quests = AddSceneComponent<ClubhouseQuestInteractor>(board);
		quests.clubhouse = Clubhouse.mossprouts;
		quests.cs = Resources.Load<CameraSetting>("CameraSettings/Badgetown");
		Interactive(board, quests);
	}
}
