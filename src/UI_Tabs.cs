/*
 * Tab bar drawn through a ListBehaviourHandler, with one row per tabsList entry. The selected
 * tab's button is hidden and its background set to white, while the other tabs use col. Bumpers,
 * or triggers when that flag is set, step through the tabs with wrap-around, and tabChanged tells
 * the owner about each change. Fill subscribes the row delegates, builds the rows and selects tab
 * 0. SubmitTab invokes tabChanged directly, so a handler has to be subscribed before Fill runs.
 */
using UnityEngine;

public class UI_Tabs : MonoBehaviour
{
    public ListBehaviourHandler lbh;
    public string[] tabsList;
    public Color col;

    public int currentTab;
    bool[] tabsDisabled;
    public bool useTriggersInsteadOfBumpers;

    public void Fill()
    {
        lbh.renderDelegate += RenderTab;
        lbh.submitDelegate += SubmitTab;
        lbh.FillList(tabsList.Length);
        SubmitTab(0, lbh.uiList.items[0].transform);
    }

    public void DisableTab(int index)
    {
        // Disabled flags are allocated on first use, one per tab. The list is then refilled so the
        // row is drawn disabled.
        if(tabsDisabled == null || tabsDisabled.Length == 0)
        {
            tabsDisabled = new bool[tabsList.Length];
        }
        tabsDisabled[index] = true;
        lbh.FillList(tabsList.Length);
    }

    public void SelectTab(int index)
    {
        SubmitTab(index, lbh.uiList.items[index].transform);
    }

    public void SubmitTab(int index, Transform root)
    {
        // A tab flagged as disabled can't be selected.
        if (HelperMonkey.SafeFetch(index, tabsDisabled))
        {
            return;
        }
        for (int i = 0; i < lbh.uiList.items.Length; ++i)
        {
            Transform container = lbh.uiList.items[i].transform.Find("else").GetChild(0);
            // The selected tab's inner image turns white and the others use col.
            container.GetComponent<UnityEngine.UI.Image>().color = ((index == i) ? Color.white : col);
        }
        currentTab = index;
        tabChanged(index, root);
        // The rows are refilled so RenderTab hides the new current tab's button and shows the
        // others.
        lbh.FillList(tabsList.Length);
    }

    public delegate void TabDelegate(int index, Transform root);
    public event TabDelegate tabChanged;

    void RenderTab(int index, Transform root)
    {
        foreach (var tmp in root.GetComponentsInChildren<TMPro.TMP_Text>())
        {
            tmp.text = tabsList[index];
        }
        // Inactive children are included in the search, because the current tab's button was
        // deactivated on the last draw.
        GameObject btn = root.GetComponentInChildren<AltButtonJuice2>(true).gameObject;
        btn.SetActive(index != currentTab);

        if (HelperMonkey.SafeFetch(index, tabsDisabled))
        {
            btn.GetComponent<AltButtonJuice2>().Disable();
        }
        else
        {
            btn.GetComponent<AltButtonJuice2>().UnDisable();
        }
    }

    private void Update()
    {
        if (UpButton())
        {
            // Stepping wraps around. For example, with three tabs, 2 goes to 0 and, going down, 0
            // goes to 2. A disabled tab stops the step, because SubmitTab leaves currentTab where
            // it was.
            int index = currentTab + 1;
            index %= tabsList.Length;
            SubmitTab(index, lbh.uiList.items[index].transform);
        }
        else
        {
            if (DownButton())
            {
                int index = currentTab - 1;
                if (index < 0)
                {
                    index += tabsList.Length;
                }
                index %= tabsList.Length;
                SubmitTab(index, lbh.uiList.items[index].transform);
            }
        }
    }

    /// <summary>
    /// Next-tab input: hot-item up by default, or the right trigger when
    /// useTriggersInsteadOfBumpers is set.
    /// </summary>
    bool UpButton()
    {
        if (!useTriggersInsteadOfBumpers)
        {
            return InputController.I().HotItemUp();
        }
        else
        {
            return InputController.I().RightTrigger();
        }
    }

    bool DownButton()
    {
        if (!useTriggersInsteadOfBumpers)
        {
            return InputController.I().HotItemDown();
        }
        else
        {
            return InputController.I().LeftTrigger();
        }
    }
}
