using UnityEngine;

// Platform notices (e.g. "Suspending."): each one is queued on the game's alert queue, which UI_QueuedAlert shows in turn.
public class NotificationController : MonoBehaviour
{
    public enum NotificationMessage { alert }

    public static NotificationController instance;

    public static NotificationController I()
    {
        if (!instance)
        {
            instance = FindObjectOfType<NotificationController>();
        }
        if (!instance)
        {
            instance = new GameObject().AddComponent<NotificationController>();
            instance.gameObject.name = "NotificationController";
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    public UI_QueuedAlert.Alert QueueNotification(NotificationMessage type, string text)
    {
        return UI_QueuedAlert.NewAlert_B(text, 0.1f, true);
    }
}
