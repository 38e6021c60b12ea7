/*
 * Holds the game's sound data as Unity assets, plus the small amount of logic that picks from it.
 * AudioProperties describes one clip and works out its playback pitch. It reads
 * AudioManager.LastTimeAudioPlayed to decide whether a pitch step carries on, and its Play hands
 * the entry to AudioManager.Play2D, as AudioCollection.PlayRandom does. AudioLibrary is one
 * ScriptableObject, loaded from Resources on first use and cached on DataManager. Its nested
 * AmbientAudioProperties map scenes, weather and time of day to ambience entries and music
 * choices. Several arrays are indexed by enum ordinal, so their element order must follow the enum
 * declarations.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class AudioProperties {
  public bool disable;
  public AudioClip clip;
  public float volume;
  [Header("Loop")]  public bool loop;
  public float loopPointInSeconds;
  public int loopPoint = -1;
  public int loopPoint_end;
  [Header("Pitch Random")]  public bool randomizePitch;
  public float pitchMin;
  public float pitchMax;
  [Header("Pitch Step")]  [Tooltip("Do you want the pitch to change with each play.")]  public bool stepPitchEachPlay;
  [Tooltip("How much the pitch changes each time it steps. pitchMultiplierForChain will be multiplied to this.")]  public float pitchStepDelta = 0.1f;
  [Tooltip("When the pitch reaches this value it will reset. Can be negative.")]  public float pitchRepeat = 1.3f;
  [Tooltip("If this sound doesn't play for this long, the pitch step resets.")]  public float stepPitchReset = 1.0f;

  /// <summary>
  /// -999 marks that this entry has produced no pitch yet; the first GetPitch call replaces it with
  /// that call's base pitch. The field is not saved with the asset.
  /// </summary>
  [System.NonSerialized] float lastPitch = -999.0f;

  [Header("Misc")]  public AudioMixerGroup grp;
  public bool rejectOffscreen;
  public float delay;
  public AudioLibrary.VoiceTag voiceTag;
  /// <summary>
  /// Cache for GetID, where 0 means not computed yet. It is private and not marked for
  /// serialization, so Unity does not save it with the asset.
  /// </summary>
  int mCachedHash = 0;


  public void Play() {
    AudioManager.I().Play2D(this);
  }
  /// <summary>
  /// Returns the object's hash code, computed once and then reused as the key into
  /// AudioManager.LastTimeAudioPlayed. A hash that happens to be 0 is recomputed on each call, with
  /// the same result.
  /// </summary>
  public int GetID() {
    if (mCachedHash == 0) {
      mCachedHash = this.GetHashCode();
    }
    return mCachedHash;
  }
  /// <summary>
  /// The base pitch is a random value between pitchMin and pitchMax when randomizePitch is set,
  /// otherwise 1. With stepPitchEachPlay, the pitch moves on from the previous call's pitch instead
  /// of using the base. The result is stored in lastPitch for the next call.
  /// </summary>
  public float GetPitch() {
    float pitch = 0;
    if (randomizePitch) pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
    else pitch = 1;

    // On the first call there is no previous pitch, so stepping starts from this call's base
    // pitch.
    if (lastPitch == -999.0f) {
      lastPitch = pitch;
    }
    if (stepPitchEachPlay) {
      float lastAudioTime = 0;
      // If this entry has no recorded play, its last play time counts as 0. A step then happens
      // only while the game time itself is still within stepPitchReset.
      if (AudioManager.LastTimeAudioPlayed.ContainsKey(GetID())) {
        lastAudioTime = AudioManager.LastTimeAudioPlayed[GetID()];
      }
      // Example without randomizing, delta 0.25 and repeat 1.5: plays close together give 1, 1.25,
      // 1.5, then 1.75 exceeds 1.5 so the pitch drops to 1, then 1.25 again. A gap longer than
      // stepPitchReset returns the base pitch.
      if (UnityEngine.Time.time - lastAudioTime <= stepPitchReset) {
        float newStepPitch = lastPitch + pitchStepDelta;
        // The sign of pitchStepDelta picks the wrap test. A positive step wraps once it rises
        // above pitchRepeat and a negative one once it falls below it. Landing exactly on
        // pitchRepeat is kept.
        bool goingIncrement = pitchStepDelta > 0;
        if ((goingIncrement && newStepPitch > pitchRepeat) || (!goingIncrement && newStepPitch < pitchRepeat)) {
          // Wrapping restarts at this call's base pitch, which with randomizePitch is a fresh
          // random value rather than 1.
          newStepPitch = pitch;
        }
        pitch = newStepPitch;
      }
    }
    // Stored whether or not a step happened, so after a long gap the next quick play steps up from
    // the fresh base pitch.
    lastPitch = pitch;
    return pitch;
  }
}
public class AudioSequence : ScriptableObject {
  public AudioProperties[] chain;
  public float[] timing;
  public float volumeMultiplierForChain = 1;
  public float pitchMultiplierForChain = 1;
  public int loop = 1;
  public float timeBetweenLoops = 0.1f;
}
[System.Serializable]
public class AudioTrack {
  public string name;
  public int samples;
  public int loops = 1;

  /// <summary>
  /// loops is how many times masterSamples fits into this clip's sample count, rounded to a whole
  /// number. A 441000-sample clip against a 147000-sample master gives 3.0, so 3.
  /// </summary>
  public AudioTrack(AudioClip c, int masterSamples) {
    this.name = c.name;
    this.samples = c.samples;
    float diff = samples * 1.0f;
    diff /= (masterSamples * 1.0f);
    loops = Mathf.RoundToInt(diff);
  }
}
[System.Serializable]
public class TrackSet {
  public int[] tracks;
  public string setName;
}

public class AudioLibrary : ScriptableObject {

  public enum VoiceTag {
    notDefined, niceboy, nicegirl, silly, man, otherman, toocute, dontwannause, silly2, dontknow
  }
  public enum AmbienceTag {
    none, birds, rain, roomTone, crickets, wind, louderRoomTone, ocean
  }
  [System.Serializable]
  public class AudioCollection {
    public AudioProperties[] collection;

    /// <summary>
    /// Picks among all entries, since the integer Random.Range excludes its upper bound. The
    /// collection must hold at least one entry, or the index lookup throws; GetRandom below works
    /// the same way.
    /// </summary>
    public void PlayRandom() {
      AudioManager.I().Play2D(collection[Random.Range(0, collection.Length)]);
    }
    public AudioProperties GetRandom() {
      return collection[Random.Range(0, collection.Length)];
    }
  }
  [System.Serializable]
  public class MusicGroup {
    public string id;
    public MusicTag[] appropriateMusics;
    public MusicTag[] appropriateMusics_night;
  }

  [System.Serializable]
  public class AmbientAudioProperties {
    public string desc;
    public string sceneName;
    public SceneTag[] scenes;
    public MusicTag[] appropriateMusics;
    public AmbienceTag dayAmbience, nighttimeAmbience, rainyAmbience;
    public bool useMusicGroup;
    public string musicGroupID;

    /// <summary>
    /// Any day type other than sunny counts as rain, and rain takes priority over both the day and
    /// the night ambience.
    /// </summary>
    public AmbienceTag GetAmbienceNow_Tag(GameManager.DayTag dayType, bool isNight) {
      bool isRain = dayType != GameManager.DayTag.sunny;

      if (isNight) {
        return isRain ? rainyAmbience : nighttimeAmbience;
      }
      else {
        return isRain ? rainyAmbience : dayAmbience;
      }
    }
    public AudioProperties GetAmbienceNow(GameManager.DayTag dayType, bool isNight) {
      return AmbienceFromTag(GetAmbienceNow_Tag(dayType, isNight));
    }
    /// <summary>
    /// ambiences is indexed by the tag's ordinal, so its entries must follow AmbienceTag's
    /// declaration order; rain, the third value, reads ambiences[2].
    /// </summary>
    public static AudioProperties AmbienceFromTag(AmbienceTag tag) {
      return AudioLibrary.Get().ambiences[(int)tag];
    }
    /// <summary>
    /// Runs on a scene change and takes its tracks from the named music group or from
    /// appropriateMusics. A null or empty list falls back to cuteBadgetown. If the current music is
    /// in the list, it is kept when HelperMonkey.PercentBasedChance(75, 100) passes. Otherwise a
    /// random pick is made, which may still land on the current track.
    /// </summary>
    public MusicTag RandomMusicBecauseSceneChanged() {
      MusicTag[] tracks = useMusicGroup ? GetMusicGroup(musicGroupID) : appropriateMusics;
      if (tracks == null || tracks.Length == 0) {
        return MusicTag.cuteBadgetown;
      }

      MusicTag currentTrack = MusicManager.I().currentMusic;
      bool hadCurrent = false;
      for (int i = 0; i < tracks.Length; i++) {
        if (tracks[i] == currentTrack) { hadCurrent = true; break; }
      }
      if (hadCurrent) {
        if (HelperMonkey.PercentBasedChance(75, 100)) {
          return currentTrack;
        }
      }
      return tracks[UnityEngine.Random.Range(0, tracks.Length)];
    }

    /// <summary>
    /// Returns the first group whose id matches. At night it uses the night list, falling back to
    /// the day list when that is null or empty. An unknown id returns null, which both callers
    /// treat as no tracks.
    /// </summary>
    public MusicTag[] GetMusicGroup(string id) {
      foreach (MusicGroup group in AudioLibrary.Get().musicGroups) {
        if (group.id == id) {
          MusicTag[] musics = GameManager.I().IsNight() ? group.appropriateMusics_night : group.appropriateMusics;
          if (musics == null || musics.Length == 0) {
            musics = group.appropriateMusics;
          }
          return musics;
        }
      }
      return null;
    }

    /// <summary>
    /// Keeps the current track when there are no tracks or during battle. Otherwise it returns a
    /// random entry that differs from the current track, or the current track if every entry equals
    /// it.
    /// </summary>
    public MusicTag RandomMusicBecauseItsTime() {
      MusicTag[] tracks = useMusicGroup ? GetMusicGroup(musicGroupID) : appropriateMusics;
      MusicTag currentTrack = MusicManager.I().currentMusic;
      if (tracks == null || tracks.Length == 0) {
        return currentTrack;
      }
      if (GameManager.I().currentState == GameManager.GameState.battle || GameManager.I().currentState == GameManager.GameState.battle) {
        return currentTrack;
      }

      // Shuffles a new array built from tracks, so the order stored in the asset stays as it is.
      // The first non-current entry of the shuffle is then a random pick among the other entries.
      MusicTag[] tracks2 = HelperMonkey.ArrayToList(tracks).ToArray();
      HelperMonkey.RandomizeBuiltinArray(tracks2);
      for (int i = 0; i < tracks2.Length; i++) {
        if (tracks2[i] != currentTrack) {
          return tracks2[i];
        }
      }

      return currentTrack;
    }
  }

  /// <summary>
  /// Read by AmbienceFromTag using the AmbienceTag ordinal.
  /// </summary>
  public AudioProperties[] ambiences;
  public AudioCollection harvest;
  public AudioSequence cannotRemoveItemSound;
  public AudioSequence fishingCastSound;
  public AudioSequence fishingRetrieveSound;
  public AudioSequence fishingSplashSound;
  public AudioSequence fishingRodPickupSound;
  public AudioSequence watercanFillSound;
  public AudioSequence watercanEmptySound;
  public AudioSequence hotplateCookingSound;
  public AudioSequence fabricatorCraftingSound;
  public AudioSequence reconstitootAddItemSound;
  public AudioSequence reconstitootFinishSound;
  public AudioSequence reconstitootRunningSound;

  public float ego_repeat;
  public float ego_inc;
  public int ego_num;
  public MultiAudioTrack[] multTracks;
  /// <summary>
  /// Read by JibberByVoiceTag using the VoiceTag ordinal, so it needs one collection per tag in
  /// declaration order.
  /// </summary>
  public AudioCollection[] voices;
  /// <summary>
  /// Resource names under Music/, indexed by MusicTag ordinal. GetMultiTrack loads from these
  /// names, not from multTracks.
  /// </summary>
  public string[] multTracks_asString;
  public static int lastPlayedBoyJibber;


  /// <summary>
  /// Loads from Resources on each call. The result is null when nothing is found at Music/ plus the
  /// name, or when the asset is not a MultiAudioTrack.
  /// </summary>
  public MultiAudioTrack GetMultiTrack(MusicTag tag) {
    string loadPath = multTracks_asString[(int)tag];

    loadPath = "Music/" + loadPath;
    return Resources.Load(loadPath) as MultiAudioTrack;
  }
  /// <summary>
  /// Loads the AudioLibrary asset from Resources the first time and keeps it on DataManager, so
  /// later calls reuse the same instance.
  /// </summary>
  public static AudioLibrary Get() {
    if (DataManager.I().audioLibrary == null) {
      DataManager.I().audioLibrary = Resources.Load("AudioLibrary") as AudioLibrary;
    }
    return DataManager.I().audioLibrary;
  }

  public AudioProperties ticktick;
  public AudioSequence yawn;
  public AudioSequence harvestingOobletSound;

  /// <summary>
  /// Returns the first backgroundSounds entry whose sceneName matches, so earlier entries win on
  /// duplicates. With no match it repeats the search for the entry named default.
  /// </summary>
  public AmbientAudioProperties GetAmbienceFor(string sceneName) {
    for (int i = 0; i < backgroundSounds.Length; i++) {
      if (backgroundSounds[i].sceneName == sceneName) {
        return backgroundSounds[i];
      }
    }
    return GetAmbienceFor("default");
  }

  /// <summary>
  /// Matches on each entry's scenes array instead of sceneName, so every entry checked needs a
  /// non-null scenes array. The first match wins, and no match falls back to the default entry by
  /// name.
  /// </summary>
  public AmbientAudioProperties GetAmbienceFor(SceneTag sceneTag) {
    for (int i = 0; i < backgroundSounds.Length; i++) {
      for (int sceneTagCount = 0; sceneTagCount < backgroundSounds[i].scenes.Length; sceneTagCount++) {
        if (backgroundSounds[i].scenes[sceneTagCount] == sceneTag) {
          return backgroundSounds[i];
        }
      }
    }
    return GetAmbienceFor("default");
  }

  /// <summary>
  /// Uniform pick, so plops must not be empty; RandomOobletJibber does the same over
  /// newOobletJibberish.
  /// </summary>
  public AudioProperties RandomPlop() {
    return plops[UnityEngine.Random.Range(0, plops.Length)];
  }
  public AudioProperties RandomOobletJibber() {
    return newOobletJibberish[UnityEngine.Random.Range(0, newOobletJibberish.Length)];
  }
  public AudioProperties JibberByVoiceTag(VoiceTag t) {
    return voices[(int)t].GetRandom();
  }

  public MusicTag battleResults;
  public MusicTag oobletGetMusic;
  public VoiceTag playerVoiceTag;
  public float durationOfTrack;
  public AudioSequence doorLocked;
  public AudioSequence eatItem;
  public AudioSequence drinkItem;
  public AudioSequence badgeGet;
  public AudioSequence genericAlert;
  public AudioSequence genericAlert2;
  public AudioSequence questAlert;
  public AudioSequence genericAlert3;
  public AudioSequence genericErrorTip;
  public AudioProperties[] sprintSounds;
  public AudioSequence reconstitoot;
  public AudioSequence levelUp;
  public AudioSequence junkGet;
  public AudioSequence XPFill;
  public AudioSequence sproing;
  public AudioSequence friendshipPoints;
  public AudioSequence playerXP;
  public AudioSequence discovery;
  public AudioSequence scanner;
  public AudioSequence scanComplete;
  public AudioSequence oobletGet;
  public AudioSequence placeItem;
  public AudioSequence[] oobletProcessing;
  public AudioProperties birds;
  public AudioProperties crickets;
  public AudioProperties hotbarUp;
  public AudioProperties hotbarDown;
  public AudioProperties questBegin;
  public AudioProperties questEnd;
  public AudioProperties click;
  public AudioProperties haha;
  public AudioProperties chirp;
  public AudioProperties gulp;
  public AudioProperties errorSound;
  public AudioSequence newOobletSeen;
  public AudioSequence oobletRunSequence;
  public AudioSequence oobletRunToSequence;
  public AudioProperties woosh;
  public GameObject source3D;
  public GameObject source2D;
  public GameObject sparkleSound;
  public AudioProperties plunk;
  public AudioProperties button;
  public AudioProperties buttonSelect;
  public AudioProperties[] plops;
  public AudioSequence doorOpen;
  public AudioProperties bipbipbip;
  public AudioProperties[] feetSounds;
  public AudioCollection cards_handScroll;
  public AudioProperties cards_selectCard;
  public AudioProperties cards_newDeck;
  public AudioProperties[] stoneFeet2;
  public AudioProperties[] stoneFeet;
  public AudioProperties[] gravelFeet;
  public AudioProperties[] woodFeet;
  public AudioProperties[] softGroundFeetSounds;
  public AudioProperties[] sandFeet;
  public AudioProperties goof;
  public AudioProperties fart;
  public AudioProperties depleteEgo;
  public AudioProperties gainEgo;
  public AudioProperties test1;
  public AudioProperties test2;
  public AudioProperties earnPoints;
  public AudioProperties losePoints;
  public AudioProperties mouseClick;
  public AudioProperties chatAlert;
  public AudioProperties[] jibberish;
  public AudioProperties sadOoblet;
  public AudioProperties raspberry;
  public AudioCollection[] panelSounds;
  public AudioSequence confettiSequence;
  public AudioSequence changePoints;
  public AudioSequence treeShakeA;
  public AudioSequence treeShakeB;
  public AudioSequence repeatActionSound;
  public AudioSequence snapBranchA;
  public AudioSequence snapBranchB;
  public AudioSequence rockA;
  public AudioSequence rockB;
  public AudioSequence harvestWeed;
  public AudioProperties bongo;
  public AudioProperties[] newOobletJibberish;
  public AudioSequence hairSquirtNoise;
  public AudioProperties hairChoose;
  /// <summary>
  /// Searched in array order by both GetAmbienceFor overloads.
  /// </summary>
  public AmbientAudioProperties[] backgroundSounds;
  public AudioSequence hoeingSound;
  public AudioSequence plantingSound;
  public AudioSequence wateringSound;
  public AudioSequence harvestingSound;
  public AudioSequence fertilizingSound;
  public AudioSequence mailLetterOpenSound;
  public AudioSequence mailLetterCloseSound;
  public AudioSequence mailboxOpenSound;
  public AudioSequence grumboireOpenSound;
  public AudioSequence grumboireCloseSound;
  public AudioSequence grumboirePageTurnSound;
  public AudioSequence balloonAudio;
  public float balloonAudioBlasts;
  public float balloonBlastMin;
  public float balloonBlastMax;

  public float modalOpenLowpass;
  public float modalClosedLowpass;
  public float lowpassFadeTime;
  public float flangeValue;
  public float highpassOn;
  public float highpassOff;
  public AudioProperties toot;
  public AudioProperties toot2;
  public AudioProperties drum;
  public AudioSequence playerGetMoneyPlop;
  public AudioSequence tinstleTaskEnded;
  public AudioSequence npcGetItemPlop;
  /// <summary>
  /// Searched by id in GetMusicGroup; with duplicate ids the first one is used.
  /// </summary>
  public MusicGroup[] musicGroups;
}
