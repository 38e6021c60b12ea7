/*
 * Chooses the opposing side's move and targets for a battle turn. It publishes them through the
 * static chosenMove and chosenTargets fields rather than a return value. A scripted override from
 * StartingScenario, keyed by turn and move number, is tried first. Otherwise a random move is
 * picked among those that can be performed, and its targets are resolved through BattleHandler.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BattleEnemyAI : MonoBehaviour {

  public static MoveInBattle chosenMove;
  public static BattleOoblet[] chosenTargets;
  /// <summary>
  /// When no move can be performed, chosenMove becomes null and chosenTargets keeps what the
  /// previous call left there.
  /// </summary>
  public static void ChooseMove(int opponentActionPoints, List<MoveInBattle> opponentHand) {

    if (AIOverride()) {
      chosenTargets = GetTargetsForAI(chosenMove, null);
      return;
    }

    BattleOoblet mostHurtFriend = null;

    bool isLastOoblet = false;

    List<MoveInBattle> canDos = GetCanDoMoves(opponentHand, opponentActionPoints);
    if (canDos.Count == 0) {
      chosenMove = null;
      return;
    }
    if (isLastOoblet) {
      MoveInBattle mostPowerfulPep = GetMostPowerfulPep(canDos);
      if (mostPowerfulPep != null) {
        chosenMove = mostPowerfulPep;
        chosenTargets = GetTargetsForAI(chosenMove, mostHurtFriend);
        return;
      }
    }
    chosenMove = canDos[Random.Range(0, canDos.Count)];
    chosenTargets = GetTargetsForAI(chosenMove, null);
  }
  /// <summary>
  /// foughtInt maps the turn counter to an override index: currentTurnID 4 gives 4/2-1 = 1, and
  /// turns 2 and 3 give 0. The method returns false, leaving chosenMove untouched, when either
  /// SafeFetch lookup yields null.
  /// </summary>
  public static bool AIOverride() {
    StartingScenario scenario = StartingScenario.Get();
    int foughtInt = (BattleHandler.I().currentTurnID / 2) - 1;
    int overrideInt = BattleHandler.I().currentMoveID_withinTurn;
    StartingScenario.BattleAIOverride obj =  HelperMonkey.SafeFetch(foughtInt, scenario.battleAIOverrides);
    if (obj == null) return false;
    BattleMove_New newm = HelperMonkey.SafeFetch(overrideInt, obj.moves);
    if (newm == null) return false;
    int mem = HelperMonkey.SafeFetch(overrideInt, obj.byWhom_ifApplicable);
    // Only signature moves get a performer, taken from team 1's living members at the override's
    // index.
    chosenMove = new MoveInBattle(1, newm, newm.IsSignature() ? BattleTeam.Get(1).LivingMembers()[mem] : null, 0);
    return true;
  }
  /// <summary>
  /// Keeps the first move with a strictly greater PepAmount(0), so ties go to the earlier move.
  /// Moves without a positive amount are never returned, and the result is null if none qualify.
  /// </summary>
  public static MoveInBattle GetMostPowerfulPep(List<MoveInBattle> moves) {
    int highestPepAmount = 0;
    MoveInBattle highest = null;
    foreach (MoveInBattle move in moves) {
      if (move.move.PepAmount(0) > highestPepAmount) {
        highest = move;
        highestPepAmount = move.move.PepAmount(0);
      }
    }
    return highest;
  }
  public static List<MoveInBattle> GetCanDoMoves(List<MoveInBattle> opponentHand, int actionPoints) {
    List<MoveInBattle> canDos = new List<MoveInBattle>();
    foreach (MoveInBattle move in opponentHand) {
      if (move.CanBePerformed()) {
        canDos.Add(move);
      }
    }
    // Shuffled, so picks by position and ties in GetMostPowerfulPep do not follow the hand's
    // order.
    HelperMonkey.RandomizeList(canDos);
    return canDos;
  }
  public static BattleOoblet GetMostHurtFriend() {
    return null;
  }
  /// <summary>
  /// The move is handed to BattleHandler and CollectInvolvedOoblets runs before appropriateTargets
  /// is read. Single-target types return the given target when it is eligible, otherwise a random
  /// eligible one; they need at least one eligible target. Every other type returns all eligible
  /// targets.
  /// </summary>
  public static BattleOoblet[] GetTargetsForAI(MoveInBattle move, BattleOoblet target = null) {
    BattleHandler.I().chosenMove_new = move;
    BattleHandler.I().CollectInvolvedOoblets();
    List<BattleOoblet> appropriates = move.appropriateTargets;

    BattleMove_New.TargetType targetType = move.move.targetType;
    if (targetType == BattleMove_New.TargetType.anyOpponent || targetType == BattleMove_New.TargetType.anyAlly) {
      bool hasTarget = target != null && appropriates.Contains(target);
      return new BattleOoblet[] { hasTarget ? target : appropriates[Random.Range(0, appropriates.Count)] };
    }
    return appropriates.ToArray();
  }
}
