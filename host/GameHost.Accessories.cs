// The root objects the accessories job finds: the Mossprouts clubhouse's shelf.
using UnityEngine;

public static partial class GameHost
{
	// The clubhouse's shelf by the west wall, its purchase hooks (named "<shelf>_hk<index>", one for
	// each of the scene's purchase hook data) that the club's goods, ooblet accessories, are put on.
	static void MossproutsShelf()
	{
		for (int i = 0; i < 4; i++)
		{
			var hook = Inactive("shelf_hk" + i, new Vector3(-3f, 0f, -2f + 1.5f * i));
			AddSceneComponent<PurchaseHook>(hook).hookData.displayType = PurchaseDisplayType.simple;
			hook.SetActive(true);
		}
	}
}
