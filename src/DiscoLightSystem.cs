/*
 * Spawns one copy of srcLight per DiscoLight entry in a ring around the source's parent, then
 * drives them with two coroutines. Tick calls Tock at a beat-scaled interval to choose each
 * light's mode, colour and aim. RegularTick rolls once per second whether Tock should switch to a
 * random State. Update eases each light's rotation and brightness toward those targets using the
 * current State's speeds. FocusOnThese pins lights to objects and dims the rest, ModeCheck
 * switches everything off when paused or in listed GameManager states, and BattleArena finds and
 * caches the instance used for battles.
 */
using UnityEngine;

public class DiscoLightSystem : MonoBehaviour
{
    [System.Serializable]
    public class State
    {
        public float movementLerpSpeed;
        public float fadeLerpSpeed;

        public float tickTime;
        public float TickTime()
        {
            // The interval is scaled to a 120 BPM baseline: tickTime 0.5 gives 0.5 s at 120 BPM
            // and 1 s at 60 BPM.
            return tickTime * (120f / MusicManager.I().currentBPM);
        }
    }

    [System.Serializable]
    public class DiscoLight
    {
        public Light light;
        /// <summary>
        /// This is only the target; onAmount fades toward it in Lerp and sets what is actually
        /// visible.
        /// </summary>
        public bool enabled;
        public Transform focusedOn;
        public Mode mode;
        public MeshRenderer cone;
        public Vector3 lookPos;
        public float onAmount = 0;

        private Material coneMat;

        public bool lookDown;
        /// <summary>
        /// Turns off the light
        /// </summary>
        public void Off()
        {
            enabled = false;
        }

        /// <summary>
        /// Turns on the light and gives it a color
        /// </summary>
        public void Color(Color c)
        {
            enabled = true;
            light.color = c;
        }

        void ApplyOnAmount()
        {
            // Below 0.1 the light and its cone switch off outright, so a fade-out ends in a hard
            // cut.
            light.enabled = onAmount > 0.1f;
            cone.enabled = light.enabled;
            if (light.enabled)
            {
                // Full brightness is intensity 3, and the cone tint is 20% of the light colour.
                light.intensity = 3 * onAmount;
                SetMatColor(light.color * 0.2f * onAmount);

            }
        }

        void SetMatColor(Color color)
        {
            GetConeMat().SetColor("_TintColor", color);
        }
        Material GetConeMat()
        {
            // The shared material is cloned on first use so tinting one cone doesn't change every
            // cone that shares it.
            if (coneMat == null)
            {
                coneMat = UnityEngine.Object.Instantiate(cone.sharedMaterial);
                cone.sharedMaterial = coneMat;
            }
            return coneMat;
        }

        /// <summary>
        /// Set an area and a radius for the light to look inside towards
        /// </summary>
        /// <param name="distance">0-1 // How far the light has to travel towards the middle</param>
        public void LookInward(float distance, Vector3 centrePoint, Transform dd)
        {
            lookDown = false;
            var origin = light.transform.position;
            origin -= Vector3.up * 4;

            var target = dd.position;
            // A distance of 0 aims 4 units straight below the light, and 1 aims at dd.
            lookPos = Vector3.Lerp(origin, target, distance);
        }

        public void Lerp(float lerpSpeed, float fadeLerp)
        {
            if (lookDown)
            {
                // Recomputed every frame so the downward aim follows the light if it moves.
                lookPos = light.transform.position + Vector3.down;
            }

            Quaternion quat;
            // A focus target overrides lookPos.
            if (focusedOn != null)
            {
                quat = Quaternion.LookRotation(focusedOn.position - light.transform.position);
            }
            else
            {
                quat = Quaternion.LookRotation(lookPos - light.transform.position);
            }

            light.transform.rotation = Quaternion.Lerp(light.transform.rotation, quat, UnityEngine.Time.deltaTime * lerpSpeed);

            // onAmount moves exponentially toward 1 or 0, and ApplyOnAmount turns it into
            // intensity and cone tint.
            onAmount = Mathf.Lerp(onAmount, enabled ? 1 : 0, UnityEngine.Time.deltaTime * fadeLerp);
            ApplyOnAmount();
        }

        public void LookDown()
        {
            lookDown = true;
        }
    }
    public enum Mode
    {
        bright,
        dim,
        off,
    }

    public GameManager.GameState[] dontUseDuringModes;

    public Transform discoDown;

    public Color[] colors;
    public DiscoLight[] discoLights;
    public GameObject srcLight;
    public bool somethingFocusedOn;
    public bool notForBattle;
    public float radius;

    void Start()
    {
        // Overwrites the first two states' intervals, so states must hold at least two entries.
        states[0].tickTime = 0.5f;
        states[1].tickTime = 1f;

        MakeLights();
        StartCoroutine(Tick());
        StartCoroutine(RegularTick());
    }

    State currentState;

    public State[] states;

    public float chanceOfChangeState;

    private static DiscoLightSystem battleArena;

    bool readyToChangeState;

    public NumberLibrary.MinMax angleR;

    public NumberLibrary.MinMaxInt numberOfLights;

    public bool paused;

    void MakeLights()
    {
        for (int i = 0; i < discoLights.Length; i++)
        {
            var spawnedLight = Instantiate(srcLight).transform;
            spawnedLight.parent = srcLight.transform.parent;
            // Evenly spaced: with 4 lights the angles are 0, 90, 180 and 270 degrees, each radius
            // out along forward in the parent's space.
            spawnedLight.localPosition = Quaternion.Euler(0, (i * (360f / discoLights.Length)), 0) * (Vector3.forward * radius);
            discoLights[i].light = spawnedLight.gameObject.GetComponent<Light>();
            // Each light copy needs a child named "cone" with a MeshRenderer.
            discoLights[i].cone = discoLights[i].light.transform.Find("cone").gameObject.GetComponent<MeshRenderer>();
        }
    }

    System.Collections.IEnumerator Tick()
    {
        while (true)
        {
            Tock();
            // Tock has already picked a state on the first pass, so currentState is set here.
            yield return new WaitForSeconds(currentState.TickTime());
        }
    }

    System.Collections.IEnumerator RegularTick()
    {
        while (true)
        {
            RegularTock();
            yield return new WaitForSeconds(1f);
        }
    }

    void RegularTock()
    {
        // This only marks a change as pending; the switch happens at the next Tock.
        if (HelperMonkey.PercentBasedChance(chanceOfChangeState))
        {
            readyToChangeState = true;
        }
    }

    public static DiscoLightSystem BattleArena()
    {
        if (battleArena != null)
        {
            return battleArena;
        }

        var systems = GameObject.FindObjectsOfType<DiscoLightSystem>();
        // With exactly one system it is used for battles even if notForBattle is set.
        if (systems.Length == 1)
        {
            battleArena = systems[0];
            return battleArena;
        }

        for (int i = 0; i < systems.Length; i++)
        {
            if (!systems[i].notForBattle)
            {
                battleArena = systems[i];
                return battleArena;
            }
        }
        // A null result isn't cached, so later calls search again.
        return null;
    }

    public void FocusOnThese<T>(T[] objects) where T : MonoBehaviour
    {
        somethingFocusedOn = true;
        // Shuffled so the focused objects get random lights; objects can't outnumber discoLights.
        HelperMonkey.RandomizeBuiltinArray<DiscoLight>(discoLights);
        for (int i = 0; i < objects.Length; i++)
        {
            discoLights[i].focusedOn = objects[i].transform;
        }
    }

    public void FocusOnNothing()
    {
        somethingFocusedOn = false;
        for (int i = 0; i < discoLights.Length; i++)
        {
            discoLights[i].focusedOn = null;
        }
    }

    Color GetRandomColor(bool darken)
    {
        // Darkening halves every channel of the colour, alpha included.
        return colors[Random.Range(0, colors.Length)] * (darken ? 0.5f : 1);
    }

    void Update()
    {
        // Does nothing until the first Tock has chosen a state.
        if (currentState == null)
            return;

        foreach (var l in discoLights)
        {
            l.Lerp(currentState.movementLerpSpeed, currentState.fadeLerpSpeed);
        }
    }

    public void Pause()
    {
        paused = !paused;
    }

    void ChangeState()
    {
        readyToChangeState = false;
        currentState = states[Random.Range(0, states.Length)];
    }

    void Tock()
    {
        if (readyToChangeState || currentState == null)
        {
            ChangeState();
        }
        // Shuffling each tick changes which lights are picked; indices 0 through numberLights
        // qualify, so a roll of 3 lights four of them.
        var numberLights = numberOfLights.Get();
        HelperMonkey.RandomizeBuiltinArray<DiscoLight>(discoLights);
        for (int i = 0; i < discoLights.Length; i++)
        {
            var l = discoLights[i];
            l.mode = Mode.off;
            if (l.focusedOn != null)
            {
                l.mode = Mode.bright;
            }
            else if (somethingFocusedOn)
            {
                // Unfocused lights are dimmed while a focus is active, so focused objects stand
                // out.
                l.mode = (i <= numberLights) ? Mode.dim : Mode.off;
            }
            else
            {
                l.mode = (i <= numberLights) ? Mode.bright : Mode.off;
            }
            // ModeCheck overrides every other case, including focused lights.
            if (!ModeCheck())
            {
                l.mode = Mode.off;
            }
            if (l.mode == Mode.off)
            {
                l.Off();
            }
            else
            {
                var color = GetRandomColor((l.mode == Mode.dim));
                l.Color(color);
                // 90% of lit lights point straight down; the rest aim inward toward discoDown.
                if (HelperMonkey.PercentBasedChance(90))
                {
                    l.LookDown();
                }
                else
                {
                    l.LookInward(angleR.Get(), transform.position, discoDown);
                }
            }
        }
    }

    bool ModeCheck()
    {
        if (paused)
        {
            return false;
        }

        // A null list blocks no game states.
        if (dontUseDuringModes == null)
            return true;

        for (int i = 0; i < dontUseDuringModes.Length; i++)
        {
            if (dontUseDuringModes[i] == GameManager.I().currentState)
            {
                return false;
            }
        }

        return true;
    }
}
