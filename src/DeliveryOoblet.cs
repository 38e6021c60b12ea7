//UNITY
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

/// <summary>
/// Courier that spawns off-screen near the player, follows to a spot beside them and, once it is
/// close enough at a suitable moment, runs a cutscene that delivers badge mail, awards the badge
/// and removes itself.
/// </summary>
public class DeliveryOoblet : OobletBehaviour
{
    /// <summary>
    /// Static reference that is not assigned here.
    /// </summary>
    public static DeliveryOoblet instance;

    /// <summary>
    /// Set once the delivery starts, so Update stops following and cannot start the cutscene twice.
    /// </summary>
    bool giving;
    public Badges.BadgeTag badgeToGive;

    NavMeshHit hit;
    bool blocked;

    void Awake()
    {
        transform.position = FindPositionToSPawn();

        OC().SetPropsofNavAgentToDefault();
        // Runs 2 units faster than the default agent speed.
        OC().NavAgent().speed += 2;
    }

    IEnumerator GiveBadge()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
        CameraLerp.InstantSwitch(transform, "deliveryOoblet");
        yield return new WaitForSeconds(1);
        MailBox.OpenMail_Static(GetBadgeMail());
        // Waits until the mail message window is closed before awarding the badge.
        while (UI_MailMessage.instance != null)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(Badges.BadgeManager.I().EarnBadge_Routine(badgeToGive));
        yield return new WaitForSeconds(1);
        CameraLerp.InstantDefault();
        GameManager.I().TransitionState(GameManager.GameState.normal, 0);
        // The courier removes itself after control has returned to normal play.
        OC().PoofDestroy();
    }

    bool AppropriateTime()
    {
        // Needs BadgeObject.InAppropriateTime(2f) to be false and the player to have no current
        // interaction.
        return !Badges.BadgeObject.InAppropriateTime(2f) && Player.instance.HasInteraction() == false;
    }

    SentMail GetBadgeMail()
    {
        // Picks a greeting using the count of greetings used so far; the count rises on every
        // mail, so later badges get other greetings.
        SendableMailData mailData = HelperMonkey.SafeFetch(Badges.BadgeManager.I().badgeGreetingsUsed, Badges.BadgeLibrary.Get().badgeMail);
        if (mailData == null)
        {
            // With the integer overload the upper bound is exclusive, so the fallback picks from
            // index 1 to the last, never index 0.
            mailData = Badges.BadgeLibrary.Get().badgeMail[Random.Range(1, Badges.BadgeLibrary.Get().badgeMail.Length)];
        }
        Badges.BadgeManager.I().badgeGreetingsUsed++;
        SentMail newMail = new SentMail(mailData, NPCName.tinstle);

        if (Badges.BadgeObject.Get(badgeToGive).ContainsCustomReward())
        {
            newMail.template = SentMail.MailMessageTemplate.customBadge;
            // Stores the badge as its enum value so the custom template can find the reward.
            newMail.helperInt = (int)badgeToGive;
        }
        
        return newMail;
    }

    void Update()
    {
        if(giving)
        {
            return;
        }

        if(ReachedDist(PPos()) && AppropriateTime())
        {
            giving = true;
            StartCoroutine(GiveBadge());
            return;
        }
        
        // A new follow order is only given when the agent has no path and none pending, so a path
        // set by Follow runs to its end before steering resumes.
        if(OC().NavAgent().pathPending)
        {
            return;
        }

        if(OC().NavAgent().hasPath)
        {
            return;
        }

        Follow(PPos());
    }

    Vector3 PPos()
    {
        // The goal is the player's position plus the camera's right vector flattened to the
        // ground, at most one unit to the player's right on screen.
        Vector3 player = Camera.main.transform.right;
        player.y = 0;
        return player + Player.instance.transform.position;
    }

    void Follow(Vector3 target)
    {

        CheckBlocked(target);
        if (!blocked)
        {
            if (OC().NavAgent().isOnNavMesh)
            {   
                OC().NavAgent().ResetPath();
            }
            // With a clear straight line it steers by velocity in proportion to the offset, capped
            // at length 4; otherwise it pathfinds to the goal.
            Vector3 toMove = (target - transform.position) * NumberLibrary.Get().followBaby_Distance2;
            toMove = HelperMonkey.ClampMagnitude(toMove, 4);
            OC().NavAgent().velocity = toMove;
        }
        else
        {
            OC().NavAgent().SetDestination(target);
        }
    }

    bool ReachedDist(Vector3 pos)
    {
        return Vector3.Distance(pos, transform.position) <= 0.25f;
    }

    /// <summary>
    /// Tries up to maxIterations random spots and falls back to the player's own position if none
    /// passes.
    /// </summary>
    Vector3 FindPositionToSPawn(int maxIterations = 200)
    {
        bool foundPos = false;
        Vector3 pos = Vector3.one;
        int iterationsTaken = 0;

        while (!foundPos)
        {
            iterationsTaken++;
            if(iterationsTaken > maxIterations)
            {
                return Player.instance.transform.position;
            }
            if(FindPositionOffScreen(out pos))
            {
                foundPos = true;
            }
        }
        return pos;
    }

    bool FindPositionOffScreen(out Vector3 position)
    {
        position = Vector3.one;
        // A candidate must be within 25 units of the player, off-screen both at ground level and
        // 1.5 units higher, grounded by a downward search, and have a complete navmesh path to the
        // player.
        Vector3 rndPos = HelperMonkey.GetRandomPositionInsideRadius(Player.instance.transform.position, 25);
        if(HelperMonkey.PositionIsOnScreen(rndPos))
        {
            return false;
        }

        if(HelperMonkey.PositionIsOnScreen(rndPos + Vector3.up * 1.5f))
        {
            return false;
        }

        Vector3 groundedPos;
        if(!HelperMonkey.I().FindDownwardPositionOnPath(rndPos + Vector3.up, 1000, out groundedPos))
        {
            return false;
        }
    
        NavMeshPath p = new NavMeshPath();
        NavMesh.CalculatePath(groundedPos, Player.instance.transform.position, NavMesh.AllAreas, p);
        bool completed = p.status == NavMeshPathStatus.PathComplete;

        position = groundedPos;
        return completed;
    }

    void CheckBlocked(Vector3 dest)
    {
        blocked = NavMesh.Raycast(transform.position, dest, out hit, NavMesh.AllAreas);
    }
}
