/*
 * Fills a wildlands area info panel from an unlock key and closes it on cancel.
 */
using TMPro;
using UnityEngine;

public class UI_WildlandsInfo : UI_Panel
{
    public ContainedText header;
    public ContainedText desc;
    [TextArea]
    public string descText = "";

    internal void Init(string unlock)
    {
        // Each known key sets the area name and fills [n] in descText with its unlock level (2, 6
        // or 10). An unknown key leaves both texts as they were.
        switch (unlock)
        {
            case "spicy":
                header.SetText("Spicyspear Scrub");
                desc.SetText(this.descText.Replace("[n]", "2"));
                break;
            case "fishing":
                header.SetText("Droneydrip Pond");
                desc.SetText(this.descText.Replace("[n]", "6"));
                break;
            case "mine":
                header.SetText("Nurnycrop Crag");
                desc.SetText(this.descText.Replace("[n]", "10"));
                break;
            default:
                return;
        }
    }

    private void Update()
    {
        if (opening || closing)
        {
            return;
        }
        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }
}
