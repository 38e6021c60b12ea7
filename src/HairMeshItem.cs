/*
 * Wearable item for hair: its UI mesh combines the hair placed on a mannequin head.
 */
using UnityEngine;
using UnityEngine.UI;

public class HairMeshItem : WearableItem
{
	public HairMesh hairMesh;

	public override Mesh GetUIMesh(bool center = false)
	{
		Mesh mesh = CombineMeshes.CombineThese(ShopManager.HairMeshOnMannequin(hairMesh, ItemLibrary.Get().headMannequin_forHair, GraphicsLibrary.Get().hairMaterial));
		if (center)
		{
			CenterObjectPivot(mesh);
		}
		return mesh;
	}

	public override void DrawSprite(Image img)
	{
		// The sprite is drawn at twice the normal scale.
		img.sprite = Sprite;
		img.transform.localScale = Vector3.one * 2f;
	}
}
