/*
 * Switches a window, streetlight or interior light between its day and night look based on the
 * game's time of day. Start lights it at once if it is already night, and Update re-checks once
 * per second of game time. Tick acts only when the lit flag disagrees with IsNight. Windows and
 * streetlights swap their renderer's shared material, and streetlights and interior lights also
 * toggle their light object and optional halo.
 */
using UnityEngine;

public class IluminateAtNight2 : MonoBehaviour
{
    public Type type;
    public GameObject haloIfApplicable;
    Renderer rendrur;
    bool iluminated;

    public GameObject light;

    void Start()
    {
        rendrur = GetComponent<Renderer>();
        if (IsNight())
        {
            TryToIluminate(true, 100);
        }
    }
    [System.NonSerialized]
    float nextTick;
    void Update()
    {
        if (Time.time > nextTick)
        {
            nextTick = Time.time + 1;
            Tick();
        }

    }

    bool IsNight()
    {
        if (GameManager.instance == null)
        {
            return false;
        }
        if (type == Type.window || type == Type.interiorLight)
        {
            // 21 * 60 + 24 is 1284 ticks. Windows and interior lights count as night above that or
            // below 120, and streetlights above 1284 or below 300.
            if (GameManager.I().timeOfDayInTicks > 21 * 60 + 24)
            {
                return true;
            }
            if (GameManager.I().timeOfDayInTicks < 2 * 60)
            {
                return true;
            }
        }
        if (type == Type.streetlight)
        {
            if (GameManager.I().timeOfDayInTicks > 21 * 60 + 24)
            {
                return true;
            }
            if (GameManager.I().timeOfDayInTicks < 5 * 60)
            {
                return true;
            }
        }
        return false;
    }

    void Tick()
    {
        if(iluminated && IsNight())
        {
            return;
        }
        if(!iluminated && !IsNight())
        {
            return;
        }
        TryToIluminate(IsNight(), type == Type.interiorLight ? 100 : 20);
    }

    void TryToIluminate(bool toggle, float chance)
    {
        iluminated = toggle;

        if (type != Type.interiorLight)
        {
            if (iluminated)
            {
                // Streetlights always take the first lit material, while windows take a random one
                // from the array.
                rendrur.sharedMaterial = GraphicsLibrary.Get().iluminatedMats[type == Type.streetlight ? 0 : UnityEngine.Random.Range(0, GraphicsLibrary.Get().iluminatedMats.Length)];
            }
            else
            {
                rendrur.sharedMaterial = GraphicsLibrary.Get().dayTimeWindowMat;
            }
        }

        if (type == Type.streetlight || type == Type.interiorLight)
        {
            if(haloIfApplicable != null)
            {
                haloIfApplicable.SetActive(iluminated);
            }
            light.SetActive(iluminated);
        }
    }


    public enum Type
    {
        window, streetlight, interiorLight
    }
}
