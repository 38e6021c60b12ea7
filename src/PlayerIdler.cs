/*
 * Starts a random no-input idle clip as the player's looped action after secsTillIdleStart seconds
 * with no input in the normal game state. Any input, or being in any other state, resets the timer
 * and aborts the idle. mIdlingID holds the idle clip's name, and an empty value means no idle is
 * playing.
 */
using UnityEngine;

public class PlayerIdler : MonoBehaviour
{
    public float secsTillIdleStart = 3;

    private Player mPlayer;
    private PlayerAnimator mAnim;

    private float mLastInputTime;
    private string mIdlingID;

    private void Awake()
    {
        mPlayer = GetComponent<Player>();
        mAnim = GetComponent<PlayerAnimator>();
    }

    private void Update()
    {
        if (GameManager.I().currentState != GameManager.GameState.normal)
        {
            // Being outside the normal state counts as continuous input, so the timer cannot run
            // out during dialogue or cutscenes.
            OnInput();
            return;
        }

        if (InputController.I().AnyInput())
        {
            OnInput();
        }

        // Once the delay has passed this picks one random clip and keeps it until input aborts the idle;
        // PlayLoopedAction only rebinds when the clip changes.
        if (!IsIdling() && Time.time - mLastInputTime > secsTillIdleStart && GraphicsLibrary.Get().playerNoInputIdles.Length > 0)
        {
            int choice = HelperMonkey.RandomIndexFromArray(GraphicsLibrary.Get().playerNoInputIdles);

            AnimationClip clip = GraphicsLibrary.Get().playerNoInputIdles[choice];
            mIdlingID = clip.name;

            mAnim.PlayLoopedAction(GraphicsLibrary.Get().playerNoInputIdles[choice]);
        }
    }

    private bool IsIdling()
    {
        return !string.IsNullOrEmpty(mIdlingID);
    }

    private void OnInput()
    {
        mLastInputTime = Time.time;

        if (IsIdling())
        {
            AbortIdle();
        }
    }

    private void AbortIdle()
    {
        // Stops the looped action only if the slot still holds this idle's clip, so a looped
        // action started by other code in the meantime keeps running.
        string looped = mAnim.GetLoopedActionName();
        if(mIdlingID == looped)
        {
            mAnim.StopLoopedAction();
        }
        mIdlingID = "";
    }

}
