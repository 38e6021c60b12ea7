/*
 * Spawns and renders a card for one battle move and lets mouse hover and click drive its selection
 * while the player is choosing a move. SetState is the one place the card's state changes: it
 * switches pointer hits on or off, makes a selected or chosen card the shared selectedCard, drops
 * other selected cards in the same hand back to available, and renames the object. Each frame
 * Update turns the state into a goal pose, copies that pose into the private target object, and
 * eases the spawned copy (root) toward it. Update moves nothing until Init has created root.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleCardInHand : MonoBehaviour
{

    public CardState state;
    public MoveInBattle move;

    public Transform target, discard, active, inactive, selected, root;
    public GameObject prefab;
    public UI_BattleMoveRenderer2 moveRenderer;

    public static BattleCardInHand selectedCard;


    public Transform keepThisUpright;

    /// <summary>
    /// Links the card and the move both ways, then clones prefab under the prefab's own parent as
    /// root and renders the move, flagging it when CanBePerformed is false.
    /// </summary>
    public void Init(MoveInBattle m, Transform newParent){
        move = m;
        m.card = this;

        state = CardState.available;

        root = Instantiate(prefab,prefab.transform.parent).transform;
        root.gameObject.SetActive(true);


        moveRenderer = root.GetComponent<UI_BattleMoveRenderer2>();
        moveRenderer.Render(m.move, !m.CanBePerformed(),m,m.level);

        // Update resets this child's world rotation every frame, so it stays level while the card
        // tilts.
        keepThisUpright = moveRenderer.transform.Find("confirmPrompt/aButton");

        // With any other input, none of the three pointer handlers is attached here.
        if (InputController.I().UsingMouse()){
            var g = moveRenderer.transform.Find("cardButton").gameObject;
            AltButtonJuice2.AddUIEvent(MouseIsOver, EventTriggerType.PointerEnter, g);
            AltButtonJuice2.AddUIEvent(MouseIsNotOver, EventTriggerType.PointerExit, g);
            AltButtonJuice2.AddUIEvent(Click, EventTriggerType.PointerClick, g);
        }

    }




    /// <summary>
    /// Tells the hand which card is hovered before selecting it, and only while the battle is in
    /// playerChooseMove.
    /// </summary>
    private void MouseIsOver(BaseEventData eventData){
        if (BattleHandler.StateIsNot(BattleHandler.BattleState.playerChooseMove)){
            return;
        }

        UI_BattleShowHand.instance.ThisCardWasSelected(this);

        SetState(CardState.selected);
    }

    private void MouseIsNotOver(BaseEventData eventData){
        if (BattleHandler.I().battleState_new != BattleHandler.BattleState.playerChooseMove){
            return;
        }

        SetState(CardState.available);
    }

    private void Click(BaseEventData eventDat){
        if (BattleHandler.I().battleState_new != BattleHandler.BattleState.playerChooseMove){
            return;
        }
        Debug.Log("CLICKED ON CARD");

        UI_BattleShowHand.instance.ThisCardWasClickedOn(this);
    }

    public void Refresh(){
    moveRenderer.Render(move.move, !move.CanBePerformed(),move, move.level);

    }
    public bool ThisBelongsToMe(GameObject obj){
        return (moveRenderer.gameObject == obj);
    }

    /// <summary>
    /// Only available and selected cards can receive pointer hits; every other state sets
    /// raycastTarget to false.
    /// </summary>
    private void MakeRaycastable(bool toggle){
            root.Find("cardButton").GetComponent<UnityEngine.UI.Image>().raycastTarget = toggle;
    }

    public void UnselectOthers(){
        var thisguy = this;
        // Climbs three parents so every card in the same hand is found; the list includes this
        // card, which the comparison skips.
        var cards = transform.parent.parent.parent.GetComponentsInChildren<BattleCardInHand>();
        foreach (var item in cards) {
            if ((item == thisguy) == false){
                if (item.state == CardState.selected){
                    item.SetState(CardState.available);
            }
            }
        }
    }

    public void SetState(CardState s){
        // Setting the raycast flag before anything else means a hidden, inactive or chosen card
        // stops taking hover and click at once.
        MakeRaycastable(s == CardState.available || s == CardState.selected);
        
        state = s;
        if (s == CardState.chosen || s == CardState.selected){
            selectedCard = this;
            UnselectOthers();
            BattleHandler.I().ChosenCardChanged();
            
            UIManager.I().GetPanel<UI_BattleCardTooltip>().Init(this);
        }

        if (s == CardState.hidden){
            // CardSplayer.Refresh skips children named "ignore", so a hidden card drops out of the
            // fan once the hand is refreshed.
            gameObject.name = "ignore";
        } else {
            gameObject.name = "hook";
        }


    }

    void Start()
    {
        // A bare scene object that only holds the goal pose; root is eased toward it.
        target = new GameObject().transform;

    }

    // Update is called once per frame
    void Update()
    {
        // chosen_butOpened matches none of these branches, so the target keeps its last pose.
        if (state == CardState.available){
            TargetMatch(transform);
        }
        if (state == CardState.inactive){
            TargetMatch(inactive);
        }
        if (state == CardState.chosen){
            TargetMatch(active);
        }
        if (state == CardState.hidden){
            TargetMatch(discard);
        }
        if (state == CardState.selected){
            TargetMatch(selected,true);
        }

        if (keepThisUpright != null){
            keepThisUpright.rotation = Quaternion.identity;
        }

        if (root == null || target == null){
            return;
            }
        // The Lerp factors are per-frame fractions: at 60 fps deltaTime is about 0.0167, so
        // position and scale cover about 17% of the remaining gap each frame and rotation about
        // 5%.
        root.position = Vector3.Lerp(root.position, target.position, Time.deltaTime*10f);
        root.rotation = Quaternion.Lerp(root.rotation, target.rotation, Time.deltaTime*3f);
        root.localScale = Vector3.Lerp(root.localScale, target.localScale, Time.deltaTime*10);
    }
    /// <summary>
    /// Copies world position and rotation but local scale; with nullRot the goal rotation is
    /// identity, which is how a selected card is shown straight.
    /// </summary>
    public void TargetMatch(Transform to, bool nullRot = false){
        target.transform.position = to.transform.position;
        if (!nullRot){
        target.transform.rotation = to.transform.rotation;
        } else {
        target.transform.rotation = Quaternion.identity;
        }
        target.transform.localScale = to.localScale;
    }

    public enum CardState {available, chosen, hidden, inactive, selected, chosen_butOpened}
}
