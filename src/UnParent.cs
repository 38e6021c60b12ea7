/*
 * Detaches an object from its parent and keeps it at the parent's position every frame. It turns
 * the object to face a trailing point that springs after the parent and is held below the object.
 * It copies the parent's active state onto its own children and renderers, and destroys itself
 * once the parent is gone.
 */
using UnityEngine;

public class UnParent : MonoBehaviour {

    public Transform target;
    public float acceleration = 1;

    public float attentuation = 0.8f;
    public float downDir = 0.6f;

    Vector3 basePosition;
    Vector3 _velocity;

    bool activeToggle;

    public enum ActiveType
    {
        disableGameObject,
        disableRenderer
    }

    public bool unscaledTime;
    public ActiveType activeType;
    void Start()
    {
        // The parent becomes the target before detaching, so the object no longer moves with it
        // automatically.
        target = transform.parent;
        transform.parent = null;

        basePosition = transform.position;
    }

    void Update()
    {

        // With the target destroyed there is nothing to follow, so this object removes itself.
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        bool isActive = target.gameObject.activeInHierarchy;
        // activeToggle starts false, so an active target triggers one ToggleActiveState(true) on
        // the first frame.
        if (isActive != activeToggle)
        {
            ToggleActiveState(isActive);
        }

        if (!isActive)
        {
            return;
        }

        Vector3 delta = target.position - basePosition;

        // Velocity gains acceleration times the gap and is then scaled by attentuation. A gap of 1
        // with the defaults gives velocity 0.8; at a 0.016 step the point moves 0.0128.
        _velocity += acceleration * delta;

        _velocity *= attentuation;

        basePosition += _velocity * (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        // The height is replaced every frame with downDir below the object's previous position, so
        // the point always sits beneath the object.
        basePosition.y = transform.position.y - downDir;

        transform.position = target.position;
        Vector3 forward = transform.up;
        // The previous up vector is the up hint, so the roll carries over between frames.
        transform.LookAt(basePosition, forward);
    }

    void ToggleActiveState(bool toggle)
    {
        switch (activeType)
        {
            case ActiveType.disableGameObject:
                // This object stays active so Update keeps watching the target; its children and
                // renderers are hidden instead.
                foreach (Transform child in transform)
                    child.gameObject.SetActive(toggle);
                foreach (Renderer r in GetComponents<Renderer>())
                    r.enabled = toggle;
                activeToggle = toggle;
                break;
            case ActiveType.disableRenderer:
                // This mode needs a Renderer on this object itself.
                GetComponent<Renderer>().enabled = toggle;
                activeToggle = toggle;
                break;
            default:
                break;
        }
    }
}
