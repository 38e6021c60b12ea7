/*
 * Waits as a modal while controller bindings are updated every frame, and closes when the Rewired
 * player presses "confirm".
 */
using Glumberland.Services;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_PlatformNoControllers : UI_Panel, IRecordInstance {
    public static UI_PlatformNoControllers instance;

    [SerializeField] private Button m_continue;

    private bool m_signingIn;

    public void RecordInstance () {
        instance = this;
    }

    void Update () {
        if (UIManager.I().highestModal != this) {
            return;
        }

        
        // Bindings are only updated while this panel is the top modal.
        ServiceManager.Manager.UpdateControllerBindings();

        if (ServiceManager.Manager.GetRewiredPlayer().GetButtonDown("confirm")) {
            BeginClose();
        }
    }
}
