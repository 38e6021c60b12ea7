/*
 * Moves this object each frame from camera-relative stick input on the horizontal plane and sets
 * its height from a sine bob around `height`; the `balloon` transform then eases toward it. A
 * runtime helper object follows the balloon with smoothed velocity at a fixed drop below it, and
 * `lookBasket` is placed a fixed distance from the balloon toward that helper, so the basket
 * trails and swings behind movement. Start must run before Update, since it creates the helper
 * that BasketFollow moves and detaches `balloon` and `lookBasket` from this object.
 */
using Prime31;
using Rewired;
using UnityEngine;

public class BalloonController : MonoBehaviour
{
    private Rewired.Player controller;
    public Transform balloon;
    private Transform dampingHelper;
    public Transform lookBasket;
    public float bobSpeed;
    public float bobAmplitude;
    public float tiltHeight;
    public float balloonSpeed = 3;
    public float lerpSpeed = 10;
    public Transform[] ropeA;
    public Transform[] ropeB;
    public Transform[] ropeC;
    public Transform[] ropeD;
    public float force = 10f;
    public float acc = 1.5f;

    public float heightDifference = 1;
    public float heightDifference2 = 1;

    public float height;
    void Start()
    {
        // Created here rather than assigned in the inspector; BasketFollow and the basket
        // placement in Update both read it, so it must exist before the first Update.
        dampingHelper = new GameObject("dampingHelper").transform;
        // Detached so their world positions are driven only by the lerps in Update, not dragged
        // along when this object moves.
        balloon.transform.parent = null;
        lookBasket.transform.parent = null;
    }

    void Ropes()
    {
        ropeA[0].LookAt(ropeA[1]);
        ropeB[0].LookAt(ropeB[1]);
        ropeC[0].LookAt(ropeC[1]);
        ropeD[0].LookAt(ropeD[1]);
    }

    public Rewired.Player Controller()
    {
        // Player 0 is fetched once and cached on first use.
        if (controller == null)
        {
            controller = ReInput.players.GetPlayer(0);
        }
        return controller;
    }

    public float testLerp = 10f;
    public Vector3 testOffset;
    void Update()
    {
        Ropes();
        var velocity = GetControlledVelocity();
        RotateBalloon();

        // Input only affects x and z here, because the next line overwrites y with an absolute
        // height.
        var p = transform.position + velocity * Time.deltaTime * balloonSpeed;
        // With bobAmplitude 0.5 and height 10, y swings between 9.5 and 10.5.
        p.y = bobAmplitude * Mathf.Sin(bobSpeed * Time.time) + height;
        transform.position = p;
        // Closes a fraction `deltaTime * lerpSpeed` of the gap each frame; at 60 fps with
        // lerpSpeed 10 that is about 17% per frame, so the balloon lags behind the moving target.
        balloon.position = Vector3.Lerp(balloon.position, transform.position, Time.deltaTime * lerpSpeed);

        BasketFollow(dampingHelper, balloon);

        // The basket always sits exactly heightDifference from the balloon, in the direction of
        // the lagging helper.
        lookBasket.position = NormalizeDistance(dampingHelper.position, balloon.position, heightDifference);

        var rot = Quaternion.LookRotation(lookBasket.position - (balloon.position + testOffset), lookBasket.forward);
        // After LookRotation points local forward from the balloon toward the basket, the extra
        // -90 degrees about X makes the basket's local down axis take that direction, so its up
        // axis faces back toward the balloon (offset by testOffset).
        rot *= Quaternion.Euler(new Vector3(-90, 0, 0));
        lookBasket.rotation = Quaternion.Lerp(lookBasket.rotation, rot, Time.deltaTime * testLerp);
    }

    Vector3 GetControlledVelocity()
    {
        // While the location-choice UI is open and not closing, the balloon gets no input.
        if (UI_OverworldChooseLocation.instance != null && !UI_OverworldChooseLocation.instance.closing)
            return Vector3.zero;

        var vertical = Controller().GetAxis("movement_vert");
        var horizontal = Controller().GetAxis("movement_horiz");

        var velocity = Camera.main.transform.forward;
        velocity *= vertical;

        var velocity2 = Camera.main.transform.right * horizontal + velocity;
        velocity2.y = 0;
        // Flattening then normalizing gives unit speed whatever the stick magnitude; with no input
        // the vector is zero and Normalize leaves it zero.
        velocity2.Normalize();
        return velocity2;
    }

    void RotateBalloon()
    {
        // Aims the balloon at a point tiltHeight above the target; since the balloon lags behind
        // while moving, this tilts it toward the direction of travel.
        balloon.transform.rotation = Quaternion.LookRotation((transform.position + Vector3.up * tiltHeight) - balloon.position, balloon.up);
    }

    Vector3 NormalizeDistance(Vector3 a, Vector3 b, float magnitude)
    {
        var dir = a - b;
        // If a equals b the direction normalizes to zero and b is returned unchanged.
        dir.Normalize();
        b += dir * magnitude;
        return b;
    }

    Vector3 basketVelocity = new Vector3();
    void BasketFollow(Transform f, Transform target)
    {
        var a = f.position;
        var diff = target.position - a;
        // The velocity eases toward the current gap rather than jumping to it, e.g. with acc 1.5
        // and deltaTime 0.02 it moves 3% of the way each frame; LerpUnclamped lets a large
        // deltaTime overshoot.
        basketVelocity = Vector3.LerpUnclamped(basketVelocity, diff, Time.deltaTime * acc);
        a += basketVelocity * Time.deltaTime * force;
        // Height is pinned heightDifference2 below the target, so only horizontal motion is
        // smoothed.
        a.y = target.position.y - heightDifference2;
        f.position = a;
    }
}
