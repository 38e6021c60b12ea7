/*
 * Plays UI and world sounds from an AudioLibrary through a growing pool of instantiated
 * AudioSources, and drives mixer filters and music volume every frame. Callers reach the instance
 * through I() or the static Play2DClip and Play3DClip helpers. Play2D and Play3D take a reusable
 * source from GetSrc, copy the AudioProperties onto it and record the play time per sound id.
 * Sources waiting on a delay sit in delayedSrcs so that GetSrc cannot hand them out before they
 * start. Update eases the low-pass, high-pass and music volume toward targets taken from the UI,
 * game state and lighting, then writes them to exposed mixer parameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Finds or creates the instance and points audioLib at AudioLibrary.Get() on both paths.
    /// </summary>
    public static AudioManager I()
    {
        if (!AudioManager.instance)
        {
            AudioManager.instance = UnityEngine.Object.FindObjectOfType<AudioManager>();
            if (AudioManager.instance)
            {
                AudioManager.instance.audioLib = AudioLibrary.Get();
            }
        }
        if (!AudioManager.instance)
        {
            // AddComponent runs Awake straight away, which sets audioLib from DataManager and
            // calls SingletonBehaviour. The next line then replaces audioLib with
            // AudioLibrary.Get().
            AudioManager.instance = new GameObject().AddComponent<AudioManager>();
            AudioManager.instance.audioLib = AudioLibrary.Get();
            AudioManager.instance.gameObject.name = "AudioManager";
        }
        return AudioManager.instance;
    }

    private void SingletonBehaviour()
    {
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        if (UnityEngine.Object.FindObjectsOfType<AudioManager>().Length != 1)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    private void Awake()
    {
        this.SingletonBehaviour();
        this.audioLib = DataManager.I().audioLibrary;
    }

    internal static void DebugGUI()
    {
        if (AudioManager.instance == null)
        {
            GUILayout.Box("no instance of this class exists yet", Array.Empty<GUILayoutOption>());
            return;
        }
        AudioManager.instance.DebugGUII();
    }

    private void DebugGUII()
    {
        if (GUILayout.Button("play all ooblet voices", Array.Empty<GUILayoutOption>()))
        {
            base.StartCoroutine(this.Debug_PlayAllOobletVoices());
        }
        if (GUILayout.Button("play all npc voices", Array.Empty<GUILayoutOption>()))
        {
            base.StartCoroutine(this.Debug_PlayAllNPCVoices());
        }
    }

    /// <summary>
    /// Walks the voices array from index 1 onward and plays every clip of each collection, with 1.7
    /// seconds between clips. It runs as a coroutine started from the debug GUI.
    /// </summary>
    private IEnumerator Debug_PlayAllNPCVoices()
    {
        int i = 1;
        while (i < AudioLibrary.Get().voices.Length)
        {
            for (int j = 0; j < AudioLibrary.Get().voices[i].collection.Length; j++)
            {
                AudioLibrary.Get().voices[i].collection[j].Play();
                yield return new WaitForSeconds(1.7f);
            }
            i++;
        }
        yield break;
    }

    private IEnumerator Debug_PlayAllOobletVoices()
    {
        int i = 0;
        while (i < AudioLibrary.Get().newOobletJibberish.Length)
        {
            AudioLibrary.Get().newOobletJibberish[i].Play();
            yield return new WaitForSeconds(1f);
            i++;
        }
        yield break;
    }

    public void ToggleMusic()
    {
        this.musicIsEnabled = !this.musicIsEnabled;
    }

    /// <summary>
    /// Throttles plops to one per 0.1 seconds of scaled time. After a plop at 5.00, a call at 5.05
    /// returns early and a call at 5.10 plays.
    /// </summary>
    public void PlayPlop()
    {
        if (Time.time < this.lastPlop + 0.1f)
        {
            return;
        }
        this.lastPlop = Time.time;
        this.Play2D(this.audioLib.RandomPlop(), 1f, 1f);
    }

    public void PlayBipBip()
    {
        this.Play2D(this.audioLib.bipbipbip, 1f, 1f);
    }

    public void PlayClick()
    {
        this.Play2D(this.audioLib.click, 1f, 1f);
    }

    public void PlayWoosh()
    {
        this.Play2D(this.audioLib.woosh, 1f, 1f);
    }

    public void PlayChirp()
    {
        this.Play2D(this.audioLib.chirp, 1f, 1f);
    }

    public void PlayPlunk()
    {
        this.Play2D(this.audioLib.plunk, 1f, 1f);
    }

    /// <summary>
    /// The off-screen rejection happens here, before the instance is touched, and returns null
    /// instead of a source.
    /// </summary>
    public static AudioSource Play3DClip(AudioProperties ap, Vector3 pos, float volMulitplier = 1f, float pitchMultiplier = 1f)
    {
        if (ap.rejectOffscreen && !HelperMonkey.PositionIsOnScreen(pos))
        {
            return null;
        }
        return AudioManager.I().Play3D(ap, pos, volMulitplier, pitchMultiplier);
    }

    public static AudioSource Play2DClip(AudioProperties ap)
    {
        return AudioManager.I().Play2D(ap, 1f, 1f);
    }

    private void Update()
    {
        // Each Lerp closes a fraction of the remaining gap, that fraction being unscaledDeltaTime
        // times the library fade rate. Unscaled time keeps the fades moving while the game's time
        // scale is changed.
        this.lowPass = Mathf.Lerp(this.lowPass, UIManager.I().shouldLowpass ? AudioLibrary.Get().modalOpenLowpass : AudioLibrary.Get().modalClosedLowpass, Time.unscaledDeltaTime * AudioLibrary.Get().lowpassFadeTime);
        this.highpass = Mathf.Lerp(this.highpass, this.ShouldHighpass() ? AudioLibrary.Get().highpassOn : AudioLibrary.Get().highpassOff, Time.unscaledDeltaTime * AudioLibrary.Get().lowpassFadeTime);
        // Night lowers the music target to -15, and battle forces it back to -5 whatever the time
        // of day. These are the same values as dayTimeVolume and nightTimeVolume.
        float targetVolume = GameManager.I().IsNight() ? -15f : -5f;
        if (GameManager.I().currentState == GameManager.GameState.battle)
        {
            targetVolume = -5f;
        }
        // Example: the volume sits at -5 and the target is -15 with a 0.016 s frame, so t is 0.016
        // and the volume moves to -5.16.
        this.musicVolume = Mathf.Lerp(this.musicVolume, targetVolume, Time.unscaledDeltaTime * 1f);
        this.audioMixer.SetFloat("lowPass", this.lowPass);
        this.audioMixer.SetFloat("highpass", this.highpass);
        // A disabled music toggle writes -200 to the mixer, while musicVolume keeps easing in the
        // background. Re-enabling therefore jumps straight back to the current eased level.
        this.audioMixer.SetFloat("musicVolume", this.musicIsEnabled ? this.musicVolume : -200f);
    }

    /// <summary>
    /// High-pass is applied only indoors, as reported by LightingSystem. It is off during cutscenes
    /// and battles, while the UI asks for low-pass, and when no LightingSystem exists.
    /// </summary>
    private bool ShouldHighpass()
    {
        if (GameManager.I().currentState == GameManager.GameState.cutscene || GameManager.I().currentState == GameManager.GameState.battle || GameManager.I().currentState == GameManager.GameState.cutscene_noFrame)
        {
            return false;
        }
        if (UIManager.I().shouldLowpass)
        {
            return false;
        }
        return !(LightingSystem.instance == null) && LightingSystem.instance.Interior();
    }

    /// <summary>
    /// This is the spatial path. It takes a source with a spatial blend above 0.1 from the 3D
    /// prefab pool and moves it to the given position. Unlike the 2D path, it ignores the delay and
    /// loop-point settings in the properties.
    /// </summary>
    public AudioSource Play3D(AudioProperties ap, Vector3 position, float additionalVolumeMultiplier = 1f, float additionalPitchMultiplier = 1f)
    {
        if (ap.disable)
        {
            return null;
        }
        AudioSource src = this.GetSrc(true);
        src.clip = ap.clip;
        src.loop = ap.loop;
        src.volume = ap.volume * additionalVolumeMultiplier;
        src.gameObject.transform.position = position;
        src.outputAudioMixerGroup = ap.grp;
        src.pitch = ap.GetPitch() * additionalPitchMultiplier;
        src.Play();
        this.OnAudioPlayed(ap);
        return src;
    }

    /// <summary>
    /// Configures and starts any source, pooled or not. It forces spatialBlend to 0, so if the
    /// source goes back to the pool, SpatialMatch classifies it as 2D.
    /// </summary>
    public AudioSource Play2D_SrcSupplied(AudioSource src, AudioProperties ap, float additionalVolumeMultiplier, float additionalPitchMultiplier)
    {
        if (ap.disable)
        {
            return null;
        }
        src.clip = ap.clip;
        src.volume = ap.volume * additionalVolumeMultiplier;
        src.loop = ap.loop;
        src.outputAudioMixerGroup = ap.grp;
        src.spatialBlend = 0f;
        src.pitch = ap.GetPitch() * additionalPitchMultiplier;
        // A delay of exactly 0 plays at once. Any other value hands the source to a realtime
        // coroutine and reserves it in delayedSrcs meanwhile.
        if (ap.delay == 0f)
        {
            src.Play();
        }
        else
        {
            this.PlayWithDelay(src, ap.delay);
        }
        // Loop-helper setup runs after Play or the delay has been scheduled. It can switch
        // src.loop back off when the sound has a loop point.
        this.RequireALH(ap.loopPoint, ap.loopPoint_end, src);
        this.OnAudioPlayed(ap);
        return src;
    }

    /// <summary>
    /// Stores the current Time.time under the sound's id in the static LastTimeAudioPlayed. The
    /// first play of an id inserts an entry, which is then overwritten immediately.
    /// </summary>
    private void OnAudioPlayed(AudioProperties ap)
    {
        int id = ap.GetID();
        if (!AudioManager.LastTimeAudioPlayed.ContainsKey(id))
        {
            AudioManager.LastTimeAudioPlayed.Add(id, 0f);
        }
        AudioManager.LastTimeAudioPlayed[id] = Time.time;
    }

    public AudioSource Play2D(AudioProperties ap, float additionalVolumeMultiplier = 1f, float additionalPitchMultiplier = 1f)
    {
        if (ap.disable)
        {
            return null;
        }
        AudioSource src = this.GetSrc(false);
        return this.Play2D_SrcSupplied(src, ap, additionalVolumeMultiplier, additionalPitchMultiplier);
    }

    private void PlayWithDelay(AudioSource src, float delay)
    {
        this.delayedSrcs.Add(src);
        base.StartCoroutine(this.PlayWithDelayRoutine(src, delay));
    }

    /// <summary>
    /// The wait ignores the time scale. The source leaves delayedSrcs just before Play, from which
    /// point isPlaying keeps GetSrc from reusing it.
    /// </summary>
    private IEnumerator PlayWithDelayRoutine(AudioSource src, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        this.delayedSrcs.Remove(src);
        src.Play();
        yield break;
    }

    /// <summary>
    /// A loop point above 0 means the source needs an AudioLoopHelper. The helper is added when
    /// missing, and an existing one is removed when no loop point is set. Because Destroy is
    /// deferred, the old helper lingers until the end of the frame.
    /// </summary>
    private void RequireALH(int loopPoint, int loopPoint_end, AudioSource src)
    {
        bool needsLoopHelper = loopPoint > 0;
        AudioLoopHelper loopHelper = src.GetComponent<AudioLoopHelper>();
        if (loopHelper == null)
        {
            if (needsLoopHelper)
            {
                loopHelper = src.gameObject.AddComponent<AudioLoopHelper>();
            }
        }
        else if (!needsLoopHelper)
        {
            UnityEngine.Object.Destroy(loopHelper);
        }
        if (needsLoopHelper)
        {
            // Native looping is turned off so the helper alone controls the loop, using the start
            // sample and the number of samples cut from the end.
            src.loop = false;
            loopHelper.loopPoint = loopPoint;
            loopHelper.samplesChoppedOffEnd = loopPoint_end;
        }
    }

    /// <summary>
    /// Rate-limits jibber to one per 0.1 seconds of unscaled time, in the same way as PlayPlop.
    /// </summary>
    public void MobletJibberish(bool newOrOld = true)
    {
        if (Time.unscaledTime < this.lastJibber + 0.1f)
        {
            return;
        }
        this.lastJibber = Time.unscaledTime;
        this.Play2D(this.audioLib.RandomOobletJibber(), 1f, 1f);
    }

    public void PlayByVoiceTag(AudioLibrary.VoiceTag tag)
    {
        AudioProperties ap = this.audioLib.JibberByVoiceTag(tag);
        this.Play2D(ap, 1f, 1f);
    }

    public void PlayByVoiceTag_3D(AudioLibrary.VoiceTag tag, Vector3 position, float volMulti = 1f)
    {
        AudioProperties ap = this.audioLib.JibberByVoiceTag(tag);
        this.Play2D(ap, 1f, 1f);
    }

    /// <summary>
    /// Scans the pool in order. A destroyed entry is replaced in place with a new source of the
    /// requested mode and returned. Sources with a parent transform are skipped. Otherwise the
    /// first idle source that is not awaiting a delay and matches the spatial mode is returned.
    /// When nothing qualifies, a new source is created and added to the pool.
    /// </summary>
    private AudioSource GetSrc(bool spatialMode)
    {
        if (this.srcPool == null)
        {
            return this.NewSrc(spatialMode, true);
        }
        for (int i = 0; i < this.srcPool.Count; i++)
        {
            if (!(this.srcPool[i] != null) || !(this.srcPool[i].transform.parent != null))
            {
                if (this.srcPool[i] == null)
                {
                    return this.ReplaceDestroyedSrc(i, spatialMode);
                }
                if (!this.srcPool[i].isPlaying && !this.delayedSrcs.Contains(this.srcPool[i]) && this.SpatialMatch(spatialMode, this.srcPool[i]))
                {
                    return this.srcPool[i];
                }
            }
        }
        return this.NewSrc(spatialMode, true);
    }

    private AudioSource ReplaceDestroyedSrc(int index, bool spatialMode)
    {
        AudioSource audioSource = null;
        if (spatialMode)
        {
            audioSource = this.New3DSrc();
        }
        else
        {
            audioSource = this.New2DSrc();
        }
        this.srcPool[index] = audioSource;
        return audioSource;
    }

    private AudioSource NewSrc(bool spatialMode, bool doPool = true)
    {
        AudioSource audioSource = null;
        if (spatialMode)
        {
            audioSource = this.New3DSrc();
        }
        else
        {
            audioSource = this.New2DSrc();
        }
        if (!doPool)
        {
            return audioSource;
        }
        if (this.srcPool == null)
        {
            this.srcPool = new List<AudioSource>();
        }
        this.srcPool.Add(audioSource);
        return audioSource;
    }

    /// <summary>
    /// The caller owns this source. Since it never enters srcPool, GetSrc cannot give it to another
    /// sound.
    /// </summary>
    public AudioSource UnPooled2D()
    {
        return this.NewSrc(false, false);
    }

    /// <summary>
    /// Uses 0.1 as the threshold between 2D and 3D. A blend of exactly 0.1 matches neither mode, so
    /// such a source is never reused.
    /// </summary>
    private bool SpatialMatch(bool spatialMode, AudioSource src)
    {
        return spatialMode ? ((double)src.spatialBlend > 0.1) : ((double)src.spatialBlend < 0.1);
    }

    private AudioSource New3DSrc()
    {
        return UnityEngine.Object.Instantiate<GameObject>(this.audioLib.source3D).GetComponent<AudioSource>();
    }

    private AudioSource New2DSrc()
    {
        return UnityEngine.Object.Instantiate<GameObject>(this.audioLib.source2D).GetComponent<AudioSource>();
    }

    public void PlaySequence3D(AudioSequence seq, Vector3 pos)
    {
        if (seq == null)
        {
            return;
        }
        base.StartCoroutine(this.SequenceRoutine(seq, true, pos));
    }

    public void PlaySequence(AudioSequence seq)
    {
        if (seq == null)
        {
            return;
        }
        base.StartCoroutine(this.SequenceRoutine(seq, false, Vector3.zero));
    }

    /// <summary>
    /// Each pass waits timing[j] in real time before playing chain[j], so timing needs at least as
    /// many entries as chain. timeBetweenLoops is also waited after the final pass. Example: loop
    /// 2, timing [0, 0.5] and a gap of 1 play at 0, 0.5, 1.5 and 2.0, and the routine ends at 3.0.
    /// </summary>
    public IEnumerator SequenceRoutine(AudioSequence seq, bool threedee, Vector3 pos)
    {
        for (int i = 0; i < seq.loop; i++)
        {
            for (int j = 0; j < seq.chain.Length; j++)
            {
                yield return new WaitForSecondsRealtime(seq.timing[j]);
                if (threedee)
                {
                    this.Play3D(seq.chain[j], pos, seq.volumeMultiplierForChain, seq.pitchMultiplierForChain);
                }
                else
                {
                    this.Play2D(seq.chain[j], seq.volumeMultiplierForChain, seq.pitchMultiplierForChain);
                }
            }
            yield return new WaitForSecondsRealtime(seq.timeBetweenLoops);
        }
        yield break;
    }

    public void PlayRepeating_Increase(AudioProperties clip, float repeat, float incRate, int numberOfTimes)
    {
        base.StartCoroutine(this.PlayRepeating_Increase_Routine(clip, repeat, incRate, numberOfTimes));
    }

    /// <summary>
    /// The pitch multiplier rises before each play, so the first play is already at 1 + incRate.
    /// With incRate 0.1 and 3 plays, the pitches are 1.1, 1.2 and 1.3, spaced repeat seconds apart
    /// in real time.
    /// </summary>
    private IEnumerator PlayRepeating_Increase_Routine(AudioProperties clip, float repeat, float incRate, int numberOfTimes)
    {
        float num = 1f;
        for (int i = 0; i < numberOfTimes; i++)
        {
            num += incRate;
            AudioManager.I().Play2D(clip, 1f, num);
            yield return new WaitForSecondsRealtime(repeat);
        }
        yield break;
    }

    private static AudioManager instance;

    private AudioLibrary audioLib;

    public AudioMixer audioMixer;

    /// <summary>
    /// This stays null until the first NewSrc call and only ever grows. Entries are replaced in
    /// place only when they have been destroyed.
    /// </summary>
    private List<AudioSource> srcPool;

    /// <summary>
    /// Holds sources that are scheduled but not yet playing, which GetSrc must treat as busy.
    /// </summary>
    private HashSet<AudioSource> delayedSrcs = new HashSet<AudioSource>();

    private float lastPlop;

    /// <summary>
    /// These hold the current eased values for the mixer's lowPass and highpass parameters. They
    /// are updated every frame.
    /// </summary>
    private float lowPass;

    private float highpass;

    [NonSerialized]
    public bool musicIsEnabled = true;

    private float musicVolume;

    public const int dayTimeVolume = -5;

    public const int nightTimeVolume = -15;

    public const float musicFadeTime = 1f;

    /// <summary>
    /// This is static, so the play-time history outlives any single AudioManager instance.
    /// </summary>
    public static Dictionary<int, float> LastTimeAudioPlayed = new Dictionary<int, float>();

    private float lastJibber;
}
