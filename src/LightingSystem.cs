/*
 * Drives the scene's lighting from a tick-based time of day and three day schedules, read as
 * yesterday, today and tomorrow. Update copies the game clock into newTime unless manual control
 * or a fade is in charge. NewCalculate then finds today's current chunk, its neighbours across day
 * boundaries and a blend factor, and hands a pair of settings to ApplyTweenedSettings. That method
 * writes the main light, ambient and fog colours, the colour-correction ramp, the skybox, the
 * player light, blossom, stars, weather particles and several global shader values. Particle
 * systems, the player light, the skybox copy and the ramp texture are created lazily and then
 * reused.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using TMPro;

public class LightingSystem : MonoBehaviour
{

    /// <summary>
    /// Set in Start; Static_DebugGUI reaches the component through it.
    /// </summary>
    public static LightingSystem instance;

    public LightingSceneTag tag;

    /// <summary>
    /// When true, Update stops copying the game clock into newTime, Start skips the UI light, and
    /// FetchAppropriateLightingSettings keeps the current days unless forced.
    /// </summary>
    public bool manualControl;

    bool lightsOn;

    /// <summary>
    /// Only whether this is above zero matters: together with IsNight it decides lightsOn.
    /// </summary>
    public int npcs;

    public Material skybox;

    public int[] matIndices;

    public Light primaryLight, playerLight;

    public Camera cam;

    public Texture2D templateRamp;

    Texture2D runTimeRamp;

    public Material normalMat, windowMat, iluminateMat;

    ParticleSystem starSystem;

    bool useStars = true;

    public int newTime;

    ParticleSystem blossomSystem;

    float lastCalculation;

    public DaySchedule.DayChunk lastSetting, currentSetting, nextSetting;

    /// <summary>
    /// Must hold exactly three schedules, used as previous, current and following day; NewCalculate
    /// does nothing otherwise.
    /// </summary>
    public DaySchedule[] days;

    bool manualFade;

    int fadeTo;

    /// <summary>
    /// Starts the fade from the current newTime and sets manualControl so the game clock no longer
    /// overwrites it; Update then moves the time 20 ticks per second toward the target, e.g. from
    /// 600 to 900 in 15 seconds.
    /// </summary>
    public void FadePlease(int to)
    {
        fadeToHelper = newTime;
        manualFade = true;
        manualControl = true;
        fadeTo = to;
    }

    void Start()
    {
        // Resets the global darkening tint to white at zero strength.
        Shader.SetGlobalColor("toonLit_darkener", Color.white);
        Shader.SetGlobalFloat("toonLit_darkenerAmt", 0);
        instance = this;
        lastCalculation = -100;
        if (!manualControl)
            SetupUILight();
    }

    /// <summary>
    /// Limits the main light to everything except the UI layer and adds a separate warm directional
    /// light that lights only that layer, so UI objects keep the same lighting while the main light
    /// follows the time of day.
    /// </summary>
    void SetupUILight()
    {
        primaryLight.cullingMask = DataLibrary.Get().everythingExceptUIMask;
        Light newGuyLight = new GameObject("uiLight", new System.Type[] { typeof(Light) }).GetComponent<Light>();
        newGuyLight.type = LightType.Directional;
        newGuyLight.cullingMask = DataLibrary.Get().renderUIMask;
        newGuyLight.transform.rotation = Quaternion.Euler(38.038f, -53.403f, 68.643f); // rotation
        newGuyLight.color = new Color(1, 0.90625f, 0.6875f, 1);
        newGuyLight.intensity = 0.8f;
    }

    public float snowyVal;

    void Update()
    {
        // Pushes the snow factor from the previous ApplyTweenedSettings to shaders every frame.
        Shader.SetGlobalFloat("toonLit_snowy", snowyVal);

        if (manualFade)
        {
            fadeToHelper = Mathf.MoveTowards(fadeToHelper, fadeTo, Time.deltaTime * 20);
            newTime = Mathf.RoundToInt(fadeToHelper);
        }


        if (Time.unscaledTime < lastCalculation + 0.1f)
            return;

        // Without manual control the lighting follows the game's clock.
        if (!manualControl)
            newTime = GameManager.I().timeOfDayInTicks;

        NewCalculate();
    }

    void OnGUI()
    {
        if (!DeveloperSettings.Get().allowOnGUIDebug)
            return;
        // The debug overlay shows the current time only when developer settings allow it.
        GUILayout.Box(HelperMonkey.ConvertTicksToReadableTime(newTime));

    }

    bool IsNight()
    {
        // Night wraps around midnight: 1300 and 100 count as night, 600 does not, and negative
        // values from the debug buttons also count.
        return newTime > 1200 || newTime < 180;
    }

    public void NewCalculate()
    {

        if (days == null || days.Length != 3)
            return;

        // Lamps are lit only when there are NPCs and it is night; the toggle below just brings
        // lightsOn into line with that.
        bool shouldLightsBeOn = (npcs > 0 && IsNight());
        if (lightsOn != shouldLightsBeOn)
            lightsOn = !lightsOn;

        float lastLighting, nextLighting;

        // The current chunk always comes from today's schedule, days[1].
        int index = days[1].GetCurrent(newTime);
        currentSetting = days[1].chunks[index];
        float currentLighting = days[1].lightingIntensityMultiplier;

        // Today's first chunk blends backwards into yesterday's last chunk, each side keeping its
        // own day's intensity multiplier.
        if (index == 0)
        {
            lastSetting = days[0].chunks[days[0].chunks.Length - 1];
            lastLighting = days[0].lightingIntensityMultiplier;
        }
        else
        {
            lastSetting = days[1].chunks[index - 1];
            lastLighting = days[1].lightingIntensityMultiplier;
        }

        // Likewise today's last chunk blends forward into tomorrow's first chunk.
        if (index == days[1].chunks.Length - 1)
        {
            nextSetting = days[2].chunks[0];
            nextLighting = days[2].lightingIntensityMultiplier;
        }
        else
        {
            nextSetting = days[1].chunks[index + 1];
            nextLighting = days[1].lightingIntensityMultiplier;
        }

        // ApplyTweenedSettings weights its second argument by v, so in both fades the current
        // chunk is the value at v = 1 and the neighbouring chunk the value at v = 0; outside a
        // fade the current chunk is applied alone.
        if (currentSetting.FadingIn(newTime))
        {
            ApplyTweenedSettings(lastSetting, currentSetting, currentSetting.FadeInValue(newTime), lastLighting, currentLighting);
        }
        else if (currentSetting.FadingOut(newTime))
        {
            ApplyTweenedSettings(nextSetting, currentSetting, currentSetting.FadeOutValue(newTime), nextLighting, currentLighting);
        }
        else
        {
            ApplyTweenedSettings(currentSetting, currentSetting, 0, currentLighting, currentLighting);
        }
    }

    public static void Static_DebugGUI()
    {
        if (instance == null)
        {
            GUILayout.Box("no instance of this class exists yet");
            return;
        }
        else
        {
            instance.Instance_DebugGUI();
        }
    }

    /// <summary>
    /// Freezing sets manualControl so Update stops overwriting newTime; the buttons then shift
    /// newTime by 60, 10 or 1 ticks with no clamping, and the next Update applies it. "resume time"
    /// hands control back to the game clock.
    /// </summary>
    void Instance_DebugGUI()
    {
        if (GUILayout.Button("freeze time visually"))
        {
            manualControl = true;
        }

        if (!manualControl)
            return;

        GUILayout.Space(30);
        GUILayout.Box(HelperMonkey.ConvertTicksToReadableTime(newTime));
        GUILayout.Space(30);

        if (GUILayout.Button("resume time"))
        {
            manualControl = false;
        }

        GUILayout.Space(30);

        if (GUILayout.Button("+1hr"))
        {
            newTime += 60;
        }

        if (GUILayout.Button("-1hr"))
        {
            newTime -= 60;
        }

        if (GUILayout.Button("+10min"))
        {
            newTime += 10;
        }

        if (GUILayout.Button("-10min"))
        {
            newTime -= 10;
        }


        if (GUILayout.Button("+1min"))
        {
            newTime += 1;
        }

        if (GUILayout.Button("-1min"))
        {
            newTime -= 1;
        }
    }

    public void ForceLightSettings(DaySchedule ds)
    {
        // One schedule fills all three days, so chunks that wrap past today's ends come from the
        // same schedule.
        days = new DaySchedule[3] { ds, ds, ds };
        NewCalculate();
    }

    /// <summary>
    /// In the tower room a trail event may supply all three schedules itself; otherwise presets are
    /// looked up by each day's tag and this scene's tag, unless manual control holds and force is
    /// false.
    /// </summary>
    public void FetchAppropriateLightingSettings(bool force = false)
    {
        if (sceneIfDefined == SceneTag.nullwhere_towerRoom)
        {
            var tryDays = EventChain_NullwhereTrail3.GetLighting();
            if (tryDays != null)
            {
                days = tryDays;
                return;
            }
        }


        if (!manualControl || force)
            days = new DaySchedule[3] {
            DataLibrary.Get().GetLightingPresetByTags(GameManager.I().yesterdayTag, tag),
            DataLibrary.Get().GetLightingPresetByTags(GameManager.I().todayTag, tag),
            DataLibrary.Get().GetLightingPresetByTags(GameManager.I().tomorrowTag, tag)
            };
    }


    void Awake()
    {
        // Runs in Awake so days is filled before Start and the first Update.
        FetchAppropriateLightingSettings();
    }



    /// <summary>
    /// Picks each chunk's settings for the current lightsOn state, then blends the weather
    /// particles with the same factor.
    /// </summary>
    void ApplyTweenedSettings(DaySchedule.DayChunk a, DaySchedule.DayChunk b, float v, float multiplierA, float multiplierB)
    {
        ApplyTweenedSettings(a.Setting(lightsOn), b.Setting(lightsOn), v, multiplierA, multiplierB);
        EnvironmentalEffects(a.FullParticles(), b.FullParticles(), v);
    }

    void ApplyTweenedSettings(LightingSettings a, LightingSettings b, float v, float multiplierA, float multiplierB)
    {
        primaryLight.color = Color.Lerp(a.lightColor, b.lightColor, v);
        primaryLight.intensity = Mathf.Lerp(a.lightIntensity, b.lightIntensity, v);
        // The blended intensity is scaled by the blended day multiplier, e.g. intensities 1 and
        // 0.5 with multipliers 1 and 2 at v = 0.5 give 0.75 × 1.5 = 1.125.
        primaryLight.intensity *= Mathf.Lerp(multiplierA, multiplierB, v);

        RenderSettings.ambientSkyColor = Color.Lerp(a.ambientSkyColor, b.ambientSkyColor, v);
        RenderSettings.ambientEquatorColor = Color.Lerp(a.ambientEquatorColor, b.ambientEquatorColor, v);
        RenderSettings.ambientGroundColor = Color.Lerp(a.ambientGroundColor, b.ambientGroundColor, v);

        cam.gameObject.GetComponent<ColorCorrectionRamp>().textureRamp = LerpedRamp(a.correctionRamp, b.correctionRamp, v);

        RenderSettings.fogColor = Color.Lerp(a.fogColor, b.fogColor, v);

        PlayerLight(Mathf.Lerp(a.playerLightIntensity, b.playerLightIntensity, v));
        Blossom(a.blossom, b.blossom, v);
        Sky(a, b, v, Interior());
        Stars(a.stars, b.stars, v);

        float saturation = Mathf.Lerp(a.swatchSaturation, b.swatchSaturation, v);
        snowyVal = Mathf.Lerp(a.snowyFactor, b.snowyFactor, v);

        // Saturation is only written when a UIManager exists and is not controlling it itself.
        if (UIManager.instance != null && !UIManager.I().DoControlSwatchSat())
            SetSwatchSaturation(saturation);
    }

    void EnvironmentalEffects(EnviroParticles_Val[] a, EnviroParticles_Val[] b, float v)
    {
        // Each array needs one entry per EnviroParticles_Tag value, because index i is cast to a
        // tag and also indexes the GraphicsLibrary list.
        if (a.Length != FXLength() || b.Length != FXLength())
        {
            Debug.LogWarning("particle stuff not configured correctly");
            return;
        }

        for (int i = 0; i < a.Length; i++)
        {
            var thisProp = GraphicsLibrary.Get().enviroParticles[i];

            // Effects flagged to ignore indoors get zero in interior scenes, whatever the schedule
            // says.
            float amount = (thisProp.ignoreIfIndoor && Interior()) ? 0 : Mathf.Lerp(a[i].amount, b[i].amount, v);

            EnvironmentalParticleSystem(thisProp, amount, (EnviroParticles_Tag)i);
        }
    }

    Component[] instancedParticleSystems;

    /// <summary>
    /// The cache gets one slot per tag on first use. A missing effect is spawned only when
    /// createIfMissing is true, and the component stored depends on the tag so the casts in
    /// EnvironmentalParticleSystem match.
    /// </summary>
    Component GetEffectSystem(EnviroParticles_Tag effectTag, bool createIfMissing)
    {

        if (instancedParticleSystems == null)
        {
            instancedParticleSystems = new Component[FXLength()];
        }

        if (instancedParticleSystems[(int)effectTag] != null)
            return instancedParticleSystems[(int)effectTag];
        if (!createIfMissing)
            return null;

        GameObject fab = Instantiate(GraphicsLibrary.Get().enviroParticles[(int)effectTag].prefabToUse);
        switch (effectTag)
        {
            case EnviroParticles_Tag.lightning:
                instancedParticleSystems[(int)effectTag] = fab.GetComponent<LightningEffect>();
                break;
            case EnviroParticles_Tag.interiorRain:
            case EnviroParticles_Tag.interiorStormyRain:
                instancedParticleSystems[(int)effectTag] = fab.GetComponent<InteriorParticleSystem>();
                break;
            default:
                instancedParticleSystems[(int)effectTag] = fab.GetComponent<ParticleSystem>();
                break;
        }

        return instancedParticleSystems[(int)effectTag];
    }

    int FXLength()
    {
        return System.Enum.GetNames(typeof(EnviroParticles_Tag)).Length;
    }

    void EnvironmentalParticleSystem(EnviroParticles_Props prop, float amount, EnviroParticles_Tag effectTag)
    {
        // A zero amount spawns nothing, but a system that already exists still receives the zero.
        Component effectSys = GetEffectSystem(effectTag, (amount > 0));

        if (effectSys == null)
            return;

        if (Player.instance != null && prop.followPlayer)
            effectSys.transform.position = InfrontOfPlayerPosition(prop.verticalOffset);

        switch (effectTag)
        {
            case EnviroParticles_Tag.lightning:
                SetLightning(effectSys as LightningEffect, amount);
                break;
            case EnviroParticles_Tag.interiorRain:
            case EnviroParticles_Tag.interiorStormyRain:
                SetInteriorParticles(effectSys as InteriorParticleSystem, amount);
                break;
            default:
                SetParticleFX(effectSys as ParticleSystem, amount);
                break;
        }
    }

    void SetInteriorParticles(InteriorParticleSystem ps, float amount)
    {
        ps.SetAmount(amount);
    }

    void SetLightning(LightningEffect l, float amount)
    {
        l.onIntensity = amount;
    }

    void SetParticleFX(ParticleSystem sys, float amount)
    {
        // The module and curve are structs, so the curve is copied, edited and assigned back for
        // the change to take effect.
        var em = sys.emission;
        var rate = em.rateOverTime;
        rate.constantMax = amount;
        em.rateOverTime = rate;
    }

    Vector3 InfrontOfPlayerPosition(float offset)
    {
        // Places the effect 1.6 plus offset units above the player and 6 units ahead along
        // horizontal movement; a still player has zero velocity, so the effect sits straight
        // above. An offset of 0.4 gives 2 units up.
        float verticalOffset = 1.6f;      //standard level
        verticalOffset += offset;
        Vector3 facingDirection = Player.instance.navMeshAgent.velocity;
        facingDirection.y = 0;
        if (facingDirection != Vector3.zero)
            facingDirection = Vector3.Normalize(facingDirection);
        return Player.instance.transform.position + Vector3.up * verticalOffset + facingDirection * 6.0f;
    }

    public bool Interior()
    {
        // Both the interior and vampireBento tags count as indoors.
        return tag == LightingSceneTag.interior || tag == LightingSceneTag.vampireBento;
    }

    void Sky(LightingSettings a, LightingSettings b, float v, bool interior)
    {
        // When the assigned skybox is the shared asset it is swapped for a copy, so the per-frame
        // SetColor and SetFloat calls change only the copy.
        if (RenderSettings.skybox == skybox)
        {
            if (instancedSkybox == null)
                instancedSkybox = Instantiate(skybox);

            RenderSettings.skybox = instancedSkybox;
        }

        // Interior scenes read the separate interior tint and exposure fields.
        instancedSkybox.SetColor("_Tint", Color.Lerp(interior ? a.skyboxTint_interior : a.skyBoxTint,
                                                        interior ? b.skyboxTint_interior : b.skyBoxTint,
                                                        v));

        instancedSkybox.SetFloat("_Exposure", Mathf.Lerp(interior ? a.skyboxExposure_interior : a.skyBoxExposure,
                                                            interior ? b.skyboxExposure_interior : b.skyBoxExposure,
                                                            v));
    }

    void PlayerLight(float intensity)
    {
        if (!LoadPlayerLight())
            return;
        // Below 0.02 the light is disabled rather than left at a tiny intensity.
        if (intensity < 0.02f)
        {
            if (playerLight)
                playerLight.enabled = false;
            return;
        }
        playerLight.enabled = true;
        playerLight.intensity = intensity;
    }

    /// <summary>
    /// Spawns the player light prefab under the first Player found, at local (0, 2, 1), and reports
    /// whether a light is available.
    /// </summary>
    bool LoadPlayerLight()
    {
        if (playerLight != null)
            return true;

        Player player = FindObjectOfType<Player>();
        if (player != null)
        {
            playerLight = Instantiate(DataLibrary.Get().playerLightPrefab).GetComponent<Light>();
            playerLight.transform.parent = player.transform;
            playerLight.transform.localPosition = new Vector3(0, 2, 1);
            return true;
        }
        return false;
    }

    void Blossom(float a, float b, float v)
    {
        if (Player.instance == null)
            return;

        float value = Mathf.Lerp(a, b, v);

        Blossom(value);
    }

    void Blossom(float amt)
    {
        // The system is only created once the blended rate reaches 1; after that it is updated
        // every time, down to zero.
        if (blossomSystem == null && amt >= 1)
        {
            GameObject fab = Instantiate(DataLibrary.Get().blossom);
            fab.transform.SetParent(Player.instance.transform, false);
            if (fab != null)
                blossomSystem = fab.GetComponent<ParticleSystem>();
        }

        if (blossomSystem == null)
            return;

        var emission = blossomSystem.emission;
        var rate = emission.rateOverTime;

        rate.constantMax = amt;

        emission.rateOverTime = rate;
    }

    void Stars(float a, float b, float v)
    {
        float value = Mathf.Lerp(a, b, v);

        Stars(value);
    }

    /// <summary>
    /// Stars wait until scene data and the data manager exist; a scene without a star position
    /// turns them off for the life of this component.
    /// </summary>
    void Stars(float amt)
    {
        if (!useStars)
            return;
        if (SceneData.instance == null)
            return;
        if (DataManager.I() == null)
            return;

        if (starSystem == null && amt >= 1)
        {
            Transform starPos = SceneData.instance.starsPosition;
            if (starPos == null)
            {
                useStars = false;
                return;
            }
            GameObject fab = Instantiate(DataLibrary.Get().starrySky);
            fab.transform.SetParent(starPos, false);
            starSystem = fab.GetComponent<ParticleSystem>();
        }

        if (starSystem == null)
            return;

        var emission = starSystem.emission;
        var rate = emission.rateOverTime;
        rate.constantMax = amt;

        emission.rateOverTime = rate;
    }

    void CalculateIndices()
    {
    }

    Texture2D LerpedRamp(Texture2D rampA, Texture2D rampB, float v)
    {
        // One copy of the template is made once and overwritten on every call, so the camera keeps
        // the same texture object.
        if (!runTimeRamp)
            runTimeRamp = Instantiate(templateRamp);

        // Only the first 256 pixels of row 0 are read from each ramp and blended per channel.
        Color[] a = rampA.GetPixels(0, 0, 256, 1);
        Color[] b = rampB.GetPixels(0, 0, 256, 1);

        for (int i = 0; i < a.Length; i++)
        {
            a[i] = Color.Lerp(a[i], b[i], v);
        }

        runTimeRamp.SetPixels(a);
        // Apply uploads the changed pixels to the GPU.
        runTimeRamp.Apply();

        return runTimeRamp;
    }

    /// <summary>
    /// Static copy of the last saturation sent to shaders.
    /// </summary>
    public static float swatchSat = 1;

    public void SetSwatchSaturation(float val = 1)
    {
        swatchSat = val;
        Shader.SetGlobalFloat("toonLit_saturation", swatchSat);
    }

    float fadeToHelper;

    public SceneTag sceneIfDefined;

    Material instancedSkybox;
}
