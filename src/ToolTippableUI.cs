/*
 * Polls every frame and, while the event system has this UI element selected, shows a tooltip for
 * it. The message, button labels and offset are kept in public fields, and the whole component is
 * passed to the tooltip panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToolTippableUI : MonoBehaviour
{
    public bool uiSelected;
    public string tooltipMessage;
    public string aButton;
    public string xButton;
    public string yButton;
    public string bButton;
    public Vector2 offset;
    public int panelType;
    public int depthIfApplicable = -1;

    Selectable selectable;

    void Awake()
    {
        selectable = GetComponent<Selectable>();
    }

    void Update()
    {
        uiSelected = IsSelected();

        if (uiSelected)
        {
            OpenTT();
        }
    }

    public bool IsSelected()
    {
        // A Selectable that is not interactable never counts as selected. Objects without one rely
        // only on the event system check.
        if (selectable != null)
        { 
            if (!selectable.IsInteractable())
            {
                return false;
            }
        }
        return InputController.I().GetEventSystem().currentSelectedGameObject == this.gameObject;
    }

    public void OpenTT()
    {
        // Panel types 2 and up use the newer tooltip panel. Lower values use the old panel at that
        // index, and first close any open tooltip of a different version.
        if (panelType >= 2)
        {
            OpenTTNew();
            return;
        }

        if (UI_Tooltip.instance != null && UI_Tooltip.instance.version != panelType)
        {
            UI_Tooltip.instance.InstantClose();
        }

        UIManager.I().GetPanel<UI_Tooltip>(index: panelType).ShowTooltip(transform.position, this);
    }

    void OpenTTNew()
    {
        UIManager.I().GetPanel<UI_Tooltip_New>().ShowTooltip(transform.position, this);
    }

    private void UserHasSelected(BaseEventData eventData)
    {
        uiSelected = true;
    }

    private void UserHasUnSelected(BaseEventData eventData)
    {
        uiSelected = false;
    }



}
