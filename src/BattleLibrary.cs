/*
 * Holds battle presentation and tuning data as a ScriptableObject: prefabs, colours, descriptions,
 * text styles, timing and index-based tables. Its methods pick random animations or particles and
 * look up icons, colours and descriptions by index. They also spawn effect prefabs at an ooblet or
 * the player, find a gradient for a pair of team slots, and rotate battle music through
 * WorldManager.lastBattleTrack. Get returns the instance held by DataLibrary, and only while the
 * application is playing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleLibrary : ScriptableObject {
  [System.Serializable]
  public class CardTemplate {
    public Texture2D texture;
    public Texture2D back;
    public Color stripColor;
    public Color borderColor;
    public Color textColor;
    public bool shiny;
  }
  public GameObject challengeLayoutPrefab;
  public NumberLibrary.ColourPairing[] oobletColors;
  public BattleMoveSet[] moveSets;
  public GameObject cardPrefab;
  public BattleMoveSet playerMoveSet;
  public BattleMoveSet wildMoveSet;
  public BattleMove_New[] newBattleMoves;
  public GameObject linePrefab;
  public string[] moveLongerDescriptions;
  public string[] usageDescription;
  public string[] effectMiniDescriptions;
  public string[] effectLongerDescriptions;
  public Sprite[] effectIcons;
  public NumberLibrary.ColourPairing[] effectColorPairs;
  public GameObject[] effectEffects;
  public float[] effectOffsets;
  public Sprite egoIncIcon;
  public Color egoIncColor;
  public Sprite egoDecIcon;
  public Color egoDecColor;
  public Color[] ui_healColors;
  public Color[] ui_hurtColors;
  public Texture2D[] cardSwatches;
  public GameObject indicatorArrow;
  public Mesh[] battleRings;

  /// <summary>
  /// Returns null outside play mode, so editor-time callers get no library.
  /// </summary>
  public static BattleLibrary Get() {
    if (Application.isPlaying)
      return DataLibrary.Get().battleLibrary;
    else
      return null;
  }
  /// <summary>
  /// Uniform pick, so battleMoveParticles must not be empty; RandomBattleAnimation does the same
  /// with battleMoveAnimations.
  /// </summary>
  public BattleParticles RandomBattleParticles() {
    return battleMoveParticles[UnityEngine.Random.Range(0, battleMoveParticles.Length)];
  }
  public BattleMoveAnimationQueue RandomBattleAnimation() {
    return battleMoveAnimations[UnityEngine.Random.Range(0, battleMoveAnimations.Length)];
  }

  public Sprite[] usageIcons;
  /// <summary>
  /// effectEffects is indexed by the BattleMoveDo ordinal, and the first prefab is used when
  /// SafeFetch yields null. The prefab's own position is added as an offset to the ooblet's
  /// position, or to the player's when no ooblet is given.
  /// </summary>
  public GameObject CreateEffectForEffectType(BattleMove_New.BattleMoveDo t, BattleOoblet oob) {
    GameObject effP = HelperMonkey.SafeFetch((int)t, effectEffects);
    if (effP == null)
      effP = effectEffects[0];

    if (oob == null)
      return Instantiate(effP, Player.instance.transform.position + effP.transform.position, effP.transform.rotation);
    else
      return Instantiate(effP, oob.transform.position + effP.transform.position, effP.transform.rotation);
  }
  /// <summary>
  /// Builds a key from both sides. Team 0 becomes player plus its slot index, and any other team
  /// becomes enemy0 whatever its index, because that text has no index placeholder. For example,
  /// teamA 0 slot 2 with teamB 1 slot 3 gives player2enemy0. The key is matched against
  /// gradientTags, whose positions line up with gradients; no match logs a warning and returns a
  /// default Gradient.
  /// </summary>
  public Gradient GetGradient(int teamA, int teamAIndex, int teamB, int teamBIndex) {
    string left = teamA == 0 ? "playerindex" : "enemy0";
    left = left.Replace("index", teamAIndex.ToString());
    string right = teamB == 0 ? "playerindex" : "enemy0";
    right = right.Replace("index", teamBIndex.ToString());
    string combo = left + right;
    for (int i = 0; i < gradientTags.Length; i++) {
      if (gradientTags[i] == combo) {
        return gradients[i];
      }
    }
    Debug.LogWarning("couldn't find tag " + combo);
    return new Gradient();
  }
  public int[] fatigueDamage;
  public Color[] repeatUsageColors;
  public bool[] percentBasedEffect;
  public string richTextTagsForPower;
  public string richTextTagsForTurns;
  public GameObject selectionArrows;
  public Color criticalColor;
  #region de perpetua
  public string GetUsageDescription(BattleMove_New.TargetType usage) {
    return usageDescription[(int)usage];
  }
  public Sprite GetIconForEffectType(int t) {
    return effectIcons[t];
  }
  /// <summary>
  /// AorB 0 picks the pair's A colour; any other value picks B.
  /// </summary>
  public Color GetColorForEffectType(int t, int AorB = 0) {
    if (AorB == 0)
      return effectColorPairs[t].A;
    else
      return effectColorPairs[t].B;
  }
  /// <summary>
  /// The dance barn and the tower room get fixed tracks and leave the counter as it is. Elsewhere
  /// the counter goes from -1 to 0, then advances by one per call, and is taken modulo the list
  /// length. A counter of 11 picks index 1, battleF, from the ten-track list, or index 2, wubbies,
  /// on nullwhereTrail.
  /// </summary>
  public MusicTag RandomBattleMusic() {

    if (GameManager.I().WhatSceneAreWeIn() == SceneTag.danceBarn) {
      return MusicTag.coolDanceBarn;
    }
    if (GameManager.I().WhatSceneAreWeIn() == SceneTag.nullwhere_towerRoom) {
      return MusicTag.tower;
    }

    if (WorldManager.I().lastBattleTrack == -1) {
      WorldManager.I().lastBattleTrack = 0;
    }
    else {
      WorldManager.I().lastBattleTrack++;
    }
    MusicTag[] tracks = new MusicTag[] { MusicTag.battleE, MusicTag.battleF, MusicTag.battleG, MusicTag.battleH, MusicTag.battleB, MusicTag.battleC, MusicTag.battleD, MusicTag.wubbies, MusicTag.classy, MusicTag.coolDanceBarn };
    if (GameManager.I().WhatSceneAreWeIn() == SceneTag.nullwhereTrail) {
      tracks = new MusicTag[] { MusicTag.battleC, MusicTag.battleD, MusicTag.wubbies };
    }
    return tracks[WorldManager.I().lastBattleTrack % tracks.Length];
  }
  #endregion
  public float oobyRotateSpeed = 200.0f;
  public AnimationCurve battleLineOffset;
  public float[] battleTiming;

  public GameObject reactPoof;
  public int[] defaultHandSize_player;
  public int[] defaultHandSize_enemy;
  public int[] defaultActionPoints_player;
  public int[] defaultActionPoints_enemy;
  public GameObject necessaryBattleAssetsPrefab;
  public NumberLibrary.MinMax zoomA;
  public NumberLibrary.MinMax zoomB;
  public float[] baseMissChance, baseDodgeChance, baseCritChance;
  public BattleMove_New flavorFlow;
  public bool directMode;

  public UI_KapowText.Kapow missKapow;
  public UI_KapowText.KapowDeets missDeets;
  public UI_KapowText.KapowDeets moveNameDeets;
  public UI_KapowText.Kapow moveNameKapow;
  public UI_KapowText.Kapow performerKapow;
  public UI_KapowText.KapowDeets performerDeets;
  public UI_KapowText.Kapow criticalKapow;
  public UI_KapowText.KapowDeets criticalKapowDeets;
  public UI_KapowText.Kapow infoKapow;
  public UI_KapowText.KapowDeets infoKapowDeets;
  public UI_KapowText.Kapow fatigueKapow;
  public UI_KapowText.KapowDeets fatigueKapowDeets;
  public UI_KapowText.Kapow alrtKapow;
  public UI_KapowText.KapowDeets alrtKapowDeets;
  public UI_KapowText.KapowDeets alrtKapowDeets2;

  public BattleMove_New[] allMoves;
  /// <summary>
  /// Parallel to gradientTags; GetGradient reads both arrays at the same index.
  /// </summary>
  public Gradient[] gradients;
  public string[] gradientTags;
  public float powerMultiplier;
  public string[] richTexts;
  public string richText;
  public Color[] hurtColors;
  public Color hurtColor, poisonColor, strengthColor, fallbackColor, turnsColor, occupiesColor;
  public Color[] healColors;
  public Color healColor;
  public Sprite[] beatsBG;
  public Sprite cardBg_twoDee_foil;
  public Sprite cardBg_twoDee;

  public string[] playStyleTitles;
  public Color[] playStyleColors;
  public string[] playStyleDescriptions;

  public BattleMoveAnimationQueue[] battleMoveAnimations;
  public BattleParticles[] battleMoveParticles;

  public CardTemplate[] cardTemplates;
  public BattleMove_New trepidationMove;

  public string[] battleTerminology;
}
