/*
 * Smooths the character's vertical motion. It keeps a lagging copy of this object's height and
 * shifts the hips by the gap between that copy and the real height after animation.
 */
using UnityEngine;

public class NewVerticalLerper : MonoBehaviour
{
    float lerpRate = 10;
    Transform test;

    float lerpedVerticalPosition;
    public Transform hips;
    void Start()
    {
        // A marker object that shows the smoothed height.
        test = new GameObject().transform;
    }
    void LateUpdate()
    {
        if (!test) return;
        //calculate deltaheight
        lerpedVerticalPosition = Mathf.Lerp(lerpedVerticalPosition, transform.position.y, Time.deltaTime * lerpRate);
        // prev is negative while rising, so the hips lag behind. Example: real y 1 with smoothed
        // 0.8 lowers the hips by 0.2.
        float prev = (lerpedVerticalPosition - transform.position.y);
        test.transform.position = new Vector3(transform.position.x, lerpedVerticalPosition, transform.position.z);
        hips.position = new Vector3(hips.position.x, hips.position.y + prev, hips.position.z);
    }
}
