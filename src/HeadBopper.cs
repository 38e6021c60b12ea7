/*
 * Bobs an NPC's head while its scrolling text is being written out, using a NewNewTest component
 * that is added lazily to a child head object. StartTalking picks one of three modes at random
 * (rotation on z, position on y, position on x) and sets a target strength of 4. Update eases the
 * strength toward that target on unscaled time and writes it to the chosen axis multiplier. Once
 * the text is gone or complete, the target drops to zero, and the component is disabled when the
 * strength falls below 0.1.
 */
using UnityEngine;

public class HeadBopper : MonoBehaviour
{
    public float targetBopVal;

    float bopVal;
    float transitionSpeed = 1;

    public NewNewTest bopper;

    public float testAmount = 0.1f;

    private NewScrollingText scrollyText;

    private int rotMode;

    public void StartTalking(NewScrollingText t, NPCName n)
    {
        // Random.Range with int bounds excludes the upper bound, so rotMode is 0, 1 or 2.
        rotMode = UnityEngine.Random.Range(0, 3);
        scrollyText = t;
        transitionSpeed = 3;
        targetBopVal = 4;
        Bopper().useUnscaledTime = true;

        if(rotMode == 0)
        {
            StartTalking_Rot();
        }
        if (rotMode == 1)
        {
            StartTalking_PosY(n);
        }
        if (rotMode == 2)
        {
            StartTalking_PosX(n);
        }
    }
    public void StartTalking_Rot()
    {
        Bopper().z = true;
        Bopper().y = false;
        Bopper().x = false;
        Bopper().mode = NewNewTest.Mode.rotation;
        Bopper().amplitude = 1;
    }

    private void StartTalking_PosY(NPCName n)
    {
        Bopper().z = false;
        Bopper().y = true;
        Bopper().x = false;
        Bopper().mode = NewNewTest.Mode.position;
        Bopper().amplitude = 0.005f;

        if(n == NPCName.zuffle)
        {
            Bopper().amplitude = 0.00023272418f;
        }
    }

    private void StartTalking_PosX(NPCName n)
    {
        Bopper().z = false;
        Bopper().y = false;
        Bopper().x = true;
        Bopper().mode = NewNewTest.Mode.position;
        Bopper().amplitude = 0.005f;

        if (n == NPCName.zuffle)
        {
            Bopper().amplitude = 0.00023272418f;
        }
    }

    void Update()
    {
        if(scrollyText == null)
        {
            targetBopVal = 0;
        }
        else if (scrollyText.IsComplete())
        {
            targetBopVal = 0;
        }
        // With transitionSpeed 3 and a 0.016 s frame, each step covers 4.8% of the gap, so the
        // first frame from 0 toward 4 gives 0.192.
        bopVal = Mathf.Lerp(bopVal, targetBopVal, Time.unscaledDeltaTime * transitionSpeed);

        switch (rotMode)
        {
            case 0:
                Bopper().zMultiplier = bopVal;
                break;
            case 1:
                Bopper().yMultiplier = bopVal;
                break;
            default:
                Bopper().xMultiplier = bopVal;
                break;
        }

        Bopper().enabled = (Mathf.Abs(bopVal) < 0.1f) ? false : true;
    }

    NewNewTest Bopper()
    {
        if(bopper == null)
        {
            bopper = GetHead().AddComponent<NewNewTest>();
            bopper.lateUpdate = true;
            bopper.z = true;
            bopper.ySpeed = 14;
        }
        return bopper;
    }

    /// <summary>
    /// Returns the first direct child whose lowercased name contains "head" and which has no
    /// Renderer, or null when no child matches.
    /// </summary>
    GameObject GetHead()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.name.ToLower().Contains("head"))
            {
                if (t.gameObject.GetComponent<Renderer>() == null)
                {
                    return t.gameObject;
                }
            }
        }
        return null;
    }
}
