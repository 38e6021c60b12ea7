/*
 * Makes a bone swing and lag behind its own motion. Update moves a hidden lagged point after the
 * transform through a damped spring and puts a helper, parented like the transform, at the
 * transform's position. LateUpdate aims the helper at the lagged point, applies a fixed offset,
 * and blends the local rotation toward it by floppyAmt.
 */
using UnityEngine;

public class FloppySpine : MonoBehaviour
{
    Transform laggedPosition;
    public bool switchDeltaTimeMode = true;
    public float acceleration = 1;
    /// <summary>
    /// Fraction of velocity kept each frame; 0.8 keeps 80 percent, which damps the swing.
    /// </summary>
    public float attentuation = 0.8f;
    Vector3 _velocity;
    public float yOffset = -0.6f;
    public Vector3 rotationOffset = new Vector3(-90,90,90);
    public float floppyAmt = 1f;
    Transform helper;
    Vector3 laggedPos;
    public float maximumAngle = 360;
    /// <summary>
    /// Index 0 to 5 into Dir's table of the transform's plus and minus forward, up and right, used
    /// as LookAt's up vector.
    /// </summary>
    public int dir;

    public Quaternion originalRotation;

    void Start()
    {
        originalRotation = transform.localRotation;
        laggedPosition = new GameObject().transform;
        laggedPosition.position = transform.position;
        helper = new GameObject().transform;
        helper.parent = transform.parent;
    }

    public void Restart()
    {
        _velocity = Vector3.zero;
        if(laggedPosition != null){
            laggedPosition.position = transform.position;
        }
    }

    void Update()
    {
        Vector3 difference = transform.position - laggedPosition.position;
        difference *= (switchDeltaTimeMode) ? Time.unscaledDeltaTime : 1;
        
        _velocity += acceleration * difference;
        _velocity *= attentuation;
        
        laggedPos = laggedPosition.position;
        laggedPos += _velocity * ((switchDeltaTimeMode) ? 1f : Time.unscaledDeltaTime);
        // The lagged point's height is pinned to the transform's y minus yOffset, so the default
        // -0.6 puts it 0.6 above.
        laggedPos.y = transform.position.y - yOffset;
        laggedPosition.position = laggedPos;

        helper.transform.position = transform.position;
    }

    void LateUpdate()
    {
        helper.LookAt(laggedPosition,Dir());
        helper.localRotation *= Quaternion.Euler(rotationOffset);

        transform.localRotation = Quaternion.Lerp(
            transform.localRotation,
            helper.localRotation,
            floppyAmt
        );
    }

    Vector3 Dir()
    {
        Vector3[] array = {
            transform.forward,
            transform.up,
            transform.right,
            -transform.forward,
            -transform.up,
            -transform.right
        };
        return array[dir];
    }
}
