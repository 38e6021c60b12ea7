/*
 * Sells a battle move as a collectable item: name and description come from the move, it costs
 * Price(100), and it is shown as a move card.
 */
using UnityEngine;

public class OtugItem : CollectableItem
{
    public BattleMove_New move;

    public override string DisplayName(bool plural = false)
    {
        return move.visualName;
    }

    public override string GetDescription(bool appendDetails = true)
    {
        return move.GetDescription();
    }

    public override int BuyPrice(bool discounted = false)
    {
        return Price(100);
    }



    public override void SpecialMeshRender(GameObject renderedMesh)
    {
        SpecialMeshRender_Static(renderedMesh, move);
    }

    /// <summary>
    /// The card is parented under the rendered mesh and draws the move; the item's own MeshRenderer
    /// is hidden so only the card shows.
    /// </summary>
    public static void SpecialMeshRender_Static(GameObject renderedMesh, BattleMove_New move)
    {
        GameObject card = GameObject.Instantiate(BattleLibrary.Get().cardPrefab, renderedMesh.transform);
        card.GetComponent<UI_BattleMoveRenderer2>().Render(move);
        renderedMesh.GetComponent<MeshRenderer>().enabled = false;
        card.transform.localScale = Vector3.one * 0.006f;
    }
}
