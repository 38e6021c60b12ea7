/*
 * A context menu built from parallel lists of actions, labels and optional enabled flags, drawn
 * through a ListBehaviourHandler. Init registers WriteButton and ChooseMenuItem as the list's
 * render and submit callbacks and fills one row more than there are labels. That extra last row is
 * a "cancel" entry that only closes the menu. Picking an enabled row runs its action and then
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System;

public class UI_ContextMenu : UI_Panel, IRecordInstance {
    public void RecordInstance() {
        instance = this;
    }
    public static UI_ContextMenu instance;

    public delegate void MenuItemAction();
    private List<MenuItemAction> menuActions;
    private string[] menuLabels;
    private bool[] menuActionsEnabled;

    public ListBehaviourHandler lbh;


    public ContainedText titleText;

    public void SetTitle(string title) {
        titleText.SetText(title);
    }

    /// <summary>
    /// A null enabled array means every label is enabled; e.g. three labels give {true, true,
    /// true}.
    /// </summary>
    public void Init(List<MenuItemAction> actions, string[] labels, bool[] enabled = null) {
        menuActionsEnabled = enabled;
        if(enabled == null) {
            menuActionsEnabled = new bool[labels.Length];
            for (int i = 0; i < menuActionsEnabled.Length; i++) {
                menuActionsEnabled[i] = true;
            }
        }

        menuActions = actions;
        menuLabels = labels;
        lbh.renderDelegate += WriteButton;
        lbh.submitDelegate += ChooseMenuItem;
        // The +1 adds the cancel row at index labels.Length, which WriteButton and ChooseMenuItem
        // check for.
        lbh.FillList(labels.Length + 1);
        UI_FloatingItemDescriber.CloseIfInstanced(true);
    }

    public void WriteButton(int index, Transform root) {
        if (index == menuLabels.Length) {
            root.Find("label").GetComponent<TMP_Text>().text = "cancel";
        } else {
            if (!menuActionsEnabled[index]) {
                root.GetComponentInChildren<AltButtonJuice2>().Disable();
            }
            root.Find("label").GetComponent<TMP_Text>().text = menuLabels[index];
        }
    }

    /// <summary>
    /// The cancel row is matched against menuActions.Count, so actions and labels are expected to
    /// have the same length. Each action runs before the menu starts closing.
    /// </summary>
    public void ChooseMenuItem(int index, Transform root) {
        if (root.GetComponentInChildren<AltButtonJuice2>().IsDisabled()) { return; }
        if (index == menuActions.Count) {
            BeginClose();
            return;
        }
        menuActions[index]();
        BeginClose();
    }
    public void Update() {
        if (InputController.I().CancelBtn()) {
            BeginClose();
        }
    }

    /// <summary>
    /// Skips a menu that is already closing so BeginClose is not started twice.
    /// </summary>
    public static void CloseIfInstanced() {
        if (instance != null) {
            if (!instance.closing) {
                instance.BeginClose();
            }
        }
    }
}
