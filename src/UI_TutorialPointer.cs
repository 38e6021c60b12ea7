/*
 * Draws animated arrow pointers at given anchored positions and rotations, using one pointersList
 * row per arrow. Like the tooltips, it stays visible only while PointAt is called at least every
 * two frames; otherwise Update sets the canvas group alpha to zero. When both arrays equal the
 * previous call's element by element, nothing is rebuilt, so running animations continue
 * undisturbed. Each arrow's child ping-pongs 35 units along a direction picked from its rotation.
 */
using UnityEngine;
using Prime31.ZestKit;

public class UI_TutorialPointer : UI_Panel, IRecordInstance
{
    public static UI_TutorialPointer instance;
    public UI_List pointersList;

    int lastCall;

    public EaseType ease;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Update()
    {
        if (Time.frameCount > lastCall + 2)
        {
            BeHidden();
            return;
        }
        BeShown();
    }

    private void BeShown()
    {
        GetCanvasGroup().alpha = 1.0f;
    }

    private void BeHidden()
    {
        GetCanvasGroup().alpha = 0.0f;
    }

    Vector2[] lastPos;
    int[] lastRot;

    bool ArrowMatch(Vector2[] positions, int[] rot)
    {
        if (lastPos == null || lastRot == null)
        {
            return false;
        }

        if (lastPos.Length != positions.Length)
            return false;

        if (lastRot.Length != rot.Length)
            return false;

        for (int i = 0; i < positions.Length; i++)
        {
            if (positions[i] != lastPos[i])
                return false;
        }

        for (int i = 0; i < rot.Length; i++)
        {
            if (rot[i] != lastRot[i])
                return false;
        }

        return true;
    }

    public void PointAt(Vector2[] positions, int[] rot)
    {
        lastCall = Time.frameCount;
        if (ArrowMatch(positions, rot))
        {
            return;
        }

        // The caller's arrays are kept by reference, so changing them in place after this call
        // makes the next comparison match.
        lastPos = positions;
        lastRot = rot;

        pointersList.Reset();
        pointersList.ResizeTo(positions.Length);

        for (int i = 0; i < positions.Length; i++)
        {
            PointAt(i, positions[i], rot[i]);
        }
    }

    

    void PointAt(int index, Vector2 position, int rot)
    {
        RectTransform rt = pointersList.items[index].transform as RectTransform;
        rt.anchoredPosition = position;

        rt.GetChild(0).eulerAngles = new Vector3(0f, 0f, rot);
        rt.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // The default direction is +X; 0 degrees moves down, 180 moves up and 270 moves left, and
        // any other angle, such as 90, keeps +X.
        Vector2 endPos = Vector2.right * 35f;
        if (rot == 0)
            endPos = Vector2.up * -35f;
        
        if (rot == 270)
            endPos = Vector2.right * -35f;

        if (rot == 180)
            endPos = Vector2.up * 35f;

        // Tweens already running on the arrow are stopped before a new 0.3-second ping-pong starts
        // from the centred position.
        rt.GetChild(0).StopOn(true);
        rt.GetChild(0).
            GetComponent<RectTransform>().
            ZKanchoredPositionTo(endPos, 0.3f).
            setLoops(LoopType.PingPong, 1000, 0f).
            setEaseType(ease).
            setIsTimeScaleIndependent().
            start();
    }

   
}
