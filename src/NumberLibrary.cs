/*
 * Holds tunable game numbers as a ScriptableObject reached through DataLibrary, alongside fixed
 * constants for friendship, weeds, sleep and energy. It also defines small serializable helpers
 * for random ranges, nav agent settings, transforms and proximity areas, plus the player's
 * character properties. Static helpers turn values into display text and compute the player's
 * energy from time since sleeping. PlayerCharacterProperties.Get prefers the inventory manager's
 * live copy and falls back to this asset's fallbackpcp, so the size and energy helpers work before
 * the inventory exists.
 */
using UnityEngine;

public class NumberLibrary : ScriptableObject
{
	#region movement
	public AnimationCurve testCurveA;
	public AnimationCurve spitCurve;

	
	public float scrollspeed = 200;

	public float forceA = 200;
	public float forceB = 300;
	public float forceC = 50;

	public float cursorSpeed = .5f;

	public float degreesAroundPlayer = 180;
	public float herdingOobletVelocity = 100;



	public float journey_approximateNumberOfTicksToCoverOneMeterAtSpeedOne = 1.534f;
	public float npc_journeySpeed;
    public float oobletMaxMovingVelocity;

    /// <summary>
    /// Ticks equal ticks-per-meter × distance ÷ journey speed, rounded. For example, 10 m at speed
    /// 2 gives round(1.534 × 10 / 2) = round(7.67) = 8. A journey speed of zero divides by zero.
    /// </summary>
    public int JourneyLengthToNumberOfTicks(float distanceInMeters)
	{
		return Mathf.RoundToInt((this.journey_approximateNumberOfTicksToCoverOneMeterAtSpeedOne * distanceInMeters)/this.npc_journeySpeed);
	}
	public float offset = 90;

	public float pickupSuctionForce = 500;
	public float playerCameraOffsetLerpSpeed;
	public float playerCameraVelocityOffset;

	[Space(200)]
	public PlayerCharacterProperties fallbackpcp;
	public float playerCamSpeed;
	public float playerCamReturnSpeed;

	public float postbattlemovewait = 3;
	public float precisionFollowSpeed = 6;
	public float precisionLerpFactor = 10;
	public int priceOfGotsapon = 100;

	public int priceOfHairdo = 200;
	public int priceOfHairColour;

	public float slowSpeed = 1;
	public int testOffset = -1;
	public float baseOffsetMultiplier = 4;

    public float npcFollow_distance = 3;
    public float npcFollow_speed = 5;

    public const float gleamySeedChance_fromNonShiny = 10;
    public const float gleamySeedChance_fromShiny = 100;
    #endregion
    #region oobcurve stuff

    public const float playerRun_Keyboard_smoothingRate = 15;
    public const float playerRun_Keyboard_smoothingClamp = 0.7f;
    #endregion

    #region friendship

    //NPC FRIENDSHIP POINTS
    public const int pointsPerSticker = 80;
    public const int friendshipEarn_dailyo = 10;
    public const int friendshipEarn_gift = 30;
    public const int friendshipEarn_quest = 40;
    public const int friendshipEarn_question = 10;
    #endregion
    #region XP

    /// <summary>
    /// EnergyCap multiplies the base energy by this value.
    /// </summary>
    public const float doubleEnergyMultiplier = 1.666667f;
    public int[] xpCaps;
    #endregion


    public float testbattlething = 1;

	public float wildOobletHudDistance;

	public float staminaDepletionRate;
	public float staminaRepletionRate;

	public int[] rewardsForRugnoliasOoblets;

	#region weeds
	public const float chanceOfSpontaneousWeeds = .02f;
    public const float chanceOfSpreadWeeds = .4f;
    public int maximumSadOoblets = 6;
	#endregion
	#region sleep
	public const float energyPerHourSleep = 25;
	#endregion



	public AnimationCurve battle_baseOffset;

    public float testForce;
	public Vector2 dialogueStandVector;
	public float headItemScale;

	public Vector3 upwardOffset;
	public Vector3[] sytheRelativePositions;

	public float[] repeatInputIntervals;

	public float followBaby_Distance1;
	public float followBaby_Distance2;
	public float maxVelFollowBaby;

	public float spaceBetweenFollowBabies;

	[System.Serializable]
	public struct IntVector3
	{
		private int x;
		private int y;
		private int z;

		public IntVector3(int xx, int yy, int zz)
		{
			x= xx;
			y = yy;
			z = zz;
		}
	}

	/// <summary>
	/// Get uses the float overload of Random.Range, which can return either end of the range.
	/// </summary>
	[System.Serializable]
	public class MinMax
	{
		public float min = 1;
		public float max = 1;

		public float Get()
		{
			return Random.Range(min, max);
		}

		public MinMax(float _min, float _max)
		{
			min = _min;
			max = _max;
		}

		/// <summary>
		/// A parameterless construction yields a 0–0 range, replacing the field initializers of 1.
		/// </summary>
		public MinMax()
		{
			min = 0;
			max = 0;
		}

		public float Lerped(float t)
		{
			// Mathf.Lerp clamps t to 0–1, so the result never leaves the range.
			return Mathf.Lerp(min, max, t);
		}
	}

	[System.Serializable]
	public class NavAgentProps
	{
		public float speed = 1;
		public float acceleration = 1;
		public float angularSpeed = 300;
		public bool autoBraking = true;
		public float stoppingDistance = .2f;

		/// <summary>
		/// Copies all five settings onto the agent in one call, so one preset can switch an agent
		/// between roles.
		/// </summary>
		public void Apply(UnityEngine.AI.NavMeshAgent agent)
		{
			agent.speed = speed;
			agent.acceleration = acceleration;
			agent.autoBraking = autoBraking;
			agent.angularSpeed = angularSpeed;
			agent.stoppingDistance = stoppingDistance;
		}
	}

	public MinMax npc_agentPriority_standing;
	public MinMax npc_agentPriority_walking;
	public float npc_joggingThreshold;

	public MinMax ooblet_agentPriority;
	public NavAgentProps navAgentProps_battle;
	public NavAgentProps navAgentProps_followBabyFollow;
	public NavAgentProps navAgentProps_followBabyPlay;
	public NavAgentProps navAgentProps_workerOoblet;
	public MinMax tillDistance;

	public static NumberLibrary Get()
	{
		return DataLibrary.Get().numberlibrary;
	}

	
    #region public
    /// <summary>
    /// Values up to 1 round to quarters, up to 2 to halves, and above that to whole numbers: 0.6 →
    /// 0.5, 1.3 → 1.5, 2.6 → 3. With zeroMustMeanZero set, positive values under 0.25 show as 0.25
    /// instead of rounding to 0.
    /// </summary>
    public static string PrettyFloat(float val, bool zeroMustMeanZero = false)
	{
		//0, 1, 1.5, 2, 2.5, 3, 4, 5......
		if(val <= 1)
		{
			if (val > 0 && val < .25f && zeroMustMeanZero) return "0.25";
			var perQuarter = Mathf.RoundToInt(val * 4f) / 4f;
			return perQuarter.ToString();
		}

		if(val <= 2)
		{
			var perHalf = Mathf.RoundToInt(val * 2f) / 2f;
			return perHalf.ToString();
		}

		return Mathf.RoundToInt(val).ToString();
		
	}


	/// <summary>
	/// Halves the energy once for each full 1440 units of timeSinceSlept, at most three times. For
	/// example, a cap of 100 and two days awake gives ceil(100 × 0.25) = 25. Passing false returns
	/// the plain cap.
	/// </summary>
	public static int PlayerEnergySize(bool withSleepinessAccountedFor = true)
	{
		float depletionMulti = 1;

		if (InventoryManager.I().timeSinceSlept >= (60 * 24))
			depletionMulti *= .5f;

        if (InventoryManager.I().timeSinceSlept >= (60 * 24) * 2)
            depletionMulti *= .5f;

        if (InventoryManager.I().timeSinceSlept >= (60 * 24) * 3)
            depletionMulti *= .5f;

		return Mathf.CeilToInt(PlayerCharacterProperties.EnergyCap() * (withSleepinessAccountedFor ? depletionMulti: 1));
    }

    #endregion
    #region Little fractions and text
    private const string hasItemsText = "<color=#38c19f>[has] </color>/ [needs]";
    private const string doesntHasItemsText = "<color=#ff4343>[has] </color>/ [needs]";
    private const string noRichText = "[has] / [needs]";

    public const string redColor = "#ff4343";
    public const string greenColor = "#38c19f";

    /// <summary>
    /// Green when q reaches outof and red otherwise; for example, 3 of 5 renders a red 3 followed
    /// by / 5.
    /// </summary>
    public static string FractionStr(int q, int outof, bool richText = true)
	{
		var has = q >= outof;
		return (richText ? (has ? hasItemsText : doesntHasItemsText) : noRichText).Replace("[has]", q.ToString()).Replace("[needs]", outof.ToString());
	}
    #endregion

    #region player character properties
    [System.Serializable]
	public class PlayerCharacterProperties : SaveableClass
	{
		public int invSize;
		public int hotbarSize;
		public int energy;

		public int hotbarSizeModifier;
		public int invSizeModifier;

		public bool walkSpeedModifier1;
		public bool walkSpeedModifier2;

		public float WalkSpeedModifier
		{
			get
			{
                // Each flag adds 0.3, giving 0, 0.3 or 0.6.
                return (walkSpeedModifier1 ? .3f: 0) + (walkSpeedModifier2 ? .3f : 0);
            }
		}

		#region static stuff
		public static PlayerCharacterProperties Get()
        {
			if(InventoryManager.instance != null && InventoryManager.I().playerCharacterProperties != null)
            {
				return InventoryManager.I().playerCharacterProperties;
            }

			return NumberLibrary.Get().fallbackpcp;
        }

		public static int HotbarSize()
		{
			return Get().hotbarSize + Get().hotbarSizeModifier;
		}

		public static int InventorySize()
		{
			// The total includes the hotbar slots, each size with its modifier added.
			return Get().invSize + Get().invSizeModifier + HotbarSize();
		}

		/// <summary>
		/// For example, base energy 60 gives round(60 × 1.666667) = 100.
		/// </summary>
		public static int EnergyCap()
		{
			return Mathf.RoundToInt(Get().energy * NumberLibrary.doubleEnergyMultiplier);
		}

        

        #endregion

        /// <summary>
        /// Copies the three base values only; the modifiers and walk speed flags keep their
        /// defaults in the copy.
        /// </summary>
        public PlayerCharacterProperties Copy()
		{
			return new NumberLibrary.PlayerCharacterProperties
			{
				hotbarSize = hotbarSize,
				energy = energy,
				invSize = invSize,
			};
		}

		public int savedIndex { get; set; }

		public bool isSaved { get; set; }

		public void Save()
		{
			new OobSave.NumberLibraryPlayerCharacterProperties_Save().Save(this);
		}
	}

	#endregion

	#region some cheap colours
	[System.Serializable]
	public class ColourPairing
	{
		public Color A;
		public Color B;
		public Color C;
	}

	[System.Serializable]
	public class MinMaxInt
	{
		public int min = 1;
		public int max = 1;

		public MinMaxInt(int mn, int mx)
		{
			min = mn;
			max = mx;
		}

		public int Get()
		{
			// The int overload of Random.Range excludes its upper bound, so the + 1 makes max
			// reachable: (1, 3) yields 1, 2 or 3.
			return Random.Range(min, max + 1);
		}

		public bool DoesContain(int n)
		{
			// Both ends are inclusive, matching what Get can return.
			if (n >= min && n <= max) return true;
			return false;
		}

		public override string ToString()
		{
			return "(" + min.ToString() + "-" + max.ToString() + ")";
		}
	}

	[System.Serializable]
	public class TransformData
	{
		public Vector3 position;
		public Vector3 rotation;
		public Vector3 scale;

		public void ApplyLocal(Transform to)
		{
			to.localPosition = position;
			to.localRotation = Quaternion.Euler(rotation);
			to.localScale = scale;
		}
	}

	/* honestly known as proximity sphere
	 */
	[System.Serializable]
	public class Radius
	{
		public Vector3 position;
		public float radius = 1;
		public float bufferIfApplicable = 0;

		public bool isSquare;
		public Rect rect;

		/// <summary>
		/// Maps the 3D center onto x/z and sets isSquare, which switches PositionIsContained to the
		/// rectangle test.
		/// </summary>
		public void Square(Vector3 center, Vector2 size)
		{
			isSquare = true;

			rect = new Rect();
			rect.size = size;
			rect.center = new Vector2(center.x, center.z);
		}

		public bool PositionIsContained(Vector3 pos)
		{
			// The sphere test uses strict 3D distance below radius; the square test below ignores
			// height.
			if (!isSquare)
				return Vector3.Distance(position, pos) < radius;
 
			return rect.Contains(new Vector2(pos.x, pos.z));
		}
	}

	#endregion



}
