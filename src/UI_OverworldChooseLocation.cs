/*
 * Shows the name and a scrolling description of a landing location, taken from SceneDataLibrary.
 * Either the confirm or the cancel button closes the panel.
 */
using UnityEngine;
using TMPro;

public class UI_OverworldChooseLocation : UI_Panel, IRecordInstance
{
    public static UI_OverworldChooseLocation instance;
    OverworldLandingTrigger locationToShow;
    public TMP_Text locationName;

    SceneInfo si;

    public ScrollingText_TMP description;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init(OverworldLandingTrigger t)
    {
        // Calling again with the trigger already shown returns early, so the description does not
        // start writing again.
        if (locationToShow == t)
            return;

        locationToShow = t;

        si = SceneDataLibrary.Get().GetSceneInfo(t.location);

        locationName.text = si.sceneVisualName;

        description.BeginWrite(si.descriptionForTrolleyUI);
    }

    public void Update()
    {
        if (closing)
            return;

        if (InputController.I().ConfirmButton())
        {
            BeginClose();
        }

        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
    }
}
