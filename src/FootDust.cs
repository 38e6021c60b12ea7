/*
 * Puffs dust when the object starts rising after not rising, at most once per 0.25 s.
 */
using UnityEngine;

public class FootDust : MonoBehaviour
{
    private float lastPosition;
    public ParticleSystem emitter;
    private bool goingUp;
    private float lastPlay;

    // Update is called once per frame
    void Update()
    {
        if (lastPosition < transform.position.y)
        {

            if (!goingUp)
            {
                goingUp = true;
                Poof();
            }

        }
        else
            goingUp = false;

        lastPosition = transform.position.y;
    }

    void Poof()
    {

        // The quarter-second gap is counted from the last allowed attempt, whether or not it
        // played.
        if (Time.time - lastPlay < .25f)
            return;

        // Plays only when HelperMonkey.PercentBasedChance(45, 100) is true.
        if (HelperMonkey.PercentBasedChance(45, 100))
            emitter.Play();

        lastPlay = Time.time;
    }
}
