/*
 * Panel that records itself as the static instance, so CloseLatest can begin closing it unless it
 * is missing or already closing.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class UI_CutsceneFrame : UI_Panel , IRecordInstance
{

    public static UI_CutsceneFrame instance;

    public void RecordInstance() {
        instance = this;
    }
    #region closing

    public static void CloseLatest() {
        if (!instance) return;
        if (instance.closing) return;
        instance.BeginClose();
    }
    #endregion
}
