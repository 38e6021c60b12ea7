/*
 * Opens the oven crafting panel from a fixed machine: a first-button interaction queues Open,
 * which hands this instance to the panel's Init.
 */
using UnityEngine;

public class StaticCraftingMachine : MonoBehaviour, IInteractable
{
    public string visualName;

    public Items.RecipeGroup recipeGroup;

    public void DetermineAction(PlayerInteraction i) {
        if (i.btnPress == 0) {
            i.completeAction += Open;
        }      
    }

    public void Open(PlayerInteraction i) {
        UIManager.I().GetPanel<UI_Oven>().Init(this);
    }
   

    public bool CanBeInteractedWith() {
        return true;
    }

    public string[] FetchHeaders() {
        return new string[0];
    }
}
