/*
 * Makes a UI element bob while it is enabled. Enabling starts a ping-pong tween of its anchored
 * position, and disabling stops the tween and puts the element back at the anchor.
 */
using UnityEngine;
using Prime31.ZestKit;

public class BounceNotification : MonoBehaviour
{
    public EaseType et;
    public BounceType bounceType = BounceType.horizontalBounce;
    public enum BounceType
    {
        horizontalBounce,
        verticalBounce,
    }
    public float time = .3f;

	public void OnEnable()
	{
		StartBounce();
	}

	public void OnDisable()
	{
        Stop();
	}

    void StartBounce()
    {
        RectTransform rt = this.transform as RectTransform;
        switch (bounceType)
        {
            case BounceType.horizontalBounce:
                // The huge loop count keeps the bounce going while the object stays enabled.
                // Time-scale independence keeps it moving when Time.timeScale is zero.
                rt.ZKanchoredPositionTo(new Vector2(20,0), time).setLoops(LoopType.PingPong, 10000000).setEaseType(et).setIsTimeScaleIndependent().start();
                break;
            case BounceType.verticalBounce:
                rt.ZKanchoredPositionTo(new Vector2(0,5), time).setLoops(LoopType.PingPong, 10000000).setEaseType(et).setIsTimeScaleIndependent().start();
                break;
        }
    }

    void Stop()
    {
        ZestKit.StopOn(this.transform as RectTransform);
        (this.transform as RectTransform).anchoredPosition = Vector2.zero;
    }
}
