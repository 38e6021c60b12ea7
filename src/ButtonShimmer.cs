/*
 * Tweens an Image back and forth between two colours in a looping ping-pong while the public go
 * flag is set, and fades it to transparent when the flag is cleared. Update compares go with the
 * private going copy, so BeginShimmer and StopShimmer run once per change of go rather than every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class ButtonShimmer : MonoBehaviour
{
    public float speed = 1.3f;
    public Color colorA;
    public Color colorB;

    public Image img;

    ITween<Color> loopTween;

    public bool go;
    bool going;

    public void BeginShimmer()
    {
        img.color = colorA;
        loopTween = img.ZKcolorTo(colorB, speed).setEaseType(EaseType.Linear).setIsTimeScaleIndependent().setLoops(LoopType.PingPong, 10000, 0);
        loopTween.start();
    }

    public void StopShimmer()
    {
        if (loopTween != null)
        {
            loopTween.stop();
        }
        if (img.color.a != 0)
        {
            img.ZKcolorTo(new Color(0, 0, 0, 0), 0.3f).setEaseType(EaseType.Linear).setIsTimeScaleIndependent().start();
        }
    }

    public void Update()
    {
        if (go != going)
        {
            going = go;
            if (go)
            {
                BeginShimmer();
            }
            else
            {
                StopShimmer();
            }
        }
    }
}
