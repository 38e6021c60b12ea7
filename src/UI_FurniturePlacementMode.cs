/*
 * Closes the open placement-mode panel found through UIManager, unless none is open or it is
 * already closing.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class UI_FurniturePlacementMode : UI_Panel {
    #region closing

    public static void CloseLatest() {
        var isntanced = UIManager.I().GetOpenPanel<UI_FurniturePlacementMode>();
        if (!isntanced) return;
        if (isntanced.closing) return;
        isntanced.BeginClose();
    }
    #endregion
}
