// The root objects the quest board and clubhouse jobs find in their scenes.
using UnityEngine;

public static partial class GameHost
{
	// Badgetown's order board, beside the spot where Meed's schedule stands her by the board.
	static void BadgetownQuestBoard()
	{
		var board = Inactive("questBoard", new Vector3(-3f, 0f, 7.5f));
		Interactive(board, AddSceneComponent<Temp_QuestBoard>(board));
	}
}
