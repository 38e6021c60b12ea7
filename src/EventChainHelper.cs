/*
 * Tracks which event chains are on as a bool array on GameManager indexed by EventChainType, and
 * asks WorldManager to build the matching chain objects. BeginEC and EndEC flip one flag and start
 * or stop that chain. Load can force two chains on, then builds every flagged chain through
 * LoadEC's enum-to-class switch.
 */
using System;
using UnityEngine;

[Serializable]
public class EventChainHelper
{
	private static void SetEL(EventChainType ec, bool toggle)
	{
		// Sizing the array to the enum's member count keeps every EventChainType index in range,
		// so a shorter saved array grows before it is indexed.
		int num = Enum.GetNames(typeof(EventChainType)).Length;
		GameManager.I().eventChains = HelperMonkey.ResizeArray(GameManager.I().eventChains, num);
		GameManager.I().eventChains[(int)ec] = toggle;
	}

	public static void EndEC(EventChainType ec, WorldEventChain runningChain)
	{
		SetEL(ec, toggle: false);
		// Unity's bool conversion is false for null or destroyed objects, so EndChain is skipped
		// while the flag is still cleared.
		if ((bool)runningChain)
		{
			runningChain.EndChain();
		}
	}

	public static void BeginEC(EventChainType ec)
	{
		SetEL(ec, toggle: true);
		LoadEC(ec, firstTime: true);
	}

	public static bool ForceEventChain(EventChainType eventChain)
	{
		int num = (int)eventChain;
		// When SafeFetch reports the flag already set, nothing changes and false is returned.
		if (HelperMonkey.SafeFetch(num, GameManager.I().eventChains))
		{
			return false;
		}
		// Grows only as far as this index needs, e.g. length 5 and index 12 gives length 13.
		if (GameManager.I().eventChains.Length < num + 1)
		{
			GameManager.I().eventChains = HelperMonkey.ResizeArray(GameManager.I().eventChains, num + 1);
		}
		GameManager.I().eventChains[num] = true;
		return true;
	}

	public static void Load(bool firstTime, bool forceNullwhere, bool forceHalloween)
	{
		if (forceNullwhere)
		{
			ForceEventChain(EventChainType.newNullwhere);
		}
		if (forceHalloween)
		{
			ForceEventChain(EventChainType.halloweenEvent);
		}
		for (int i = 0; i < GameManager.I().eventChains.Length; i++)
		{
			if (GameManager.I().eventChains[i])
			{
				LoadEC((EventChainType)i, firstTime);
			}
		}
	}

	public static void LoadEC(EventChainType ec, bool firstTime)
	{
		switch (ec)
		{
		// Enum values without a case log an error and build nothing.
		default:
			Debug.LogError("event chain switch not set up for " + ec.ToString());
			break;
		case EventChainType.normal:
			WorldManager.I().MakeChain<EventChain_Default>(firstTime);
			break;
		case EventChainType.townProjects:
			WorldManager.I().MakeChain<EventChain_TownProjects>(firstTime);
			break;
		case EventChainType.newIntroA:
			WorldManager.I().MakeChain<EventChain_NewIntroA>(firstTime);
			break;
		case EventChainType.newIntroB:
			WorldManager.I().MakeChain<EventChain_NewIntroB>(firstTime);
			break;
		case EventChainType.newIntroC:
			WorldManager.I().MakeChain<EventChain_NewIntroC>(firstTime);
			break;
		case EventChainType.newIntroD:
			WorldManager.I().MakeChain<EventChain_NewIntroD>(firstTime);
			break;
		case EventChainType.mamoonia:
			WorldManager.I().MakeChain<EventChain_Mamoonia>(firstTime);
			break;
		case EventChainType.colaA:
			WorldManager.I().MakeChain<EventChain_Cola_A>(firstTime);
			break;
		case EventChainType.colaB:
			WorldManager.I().MakeChain<EventChain_Cola_B>(firstTime);
			break;
		case EventChainType.colaC:
			WorldManager.I().MakeChain<EventChain_Cola_C>(firstTime);
			break;
		case EventChainType.colaD:
			WorldManager.I().MakeChain<EventChain_Cola_D>(firstTime);
			break;
		case EventChainType.newNullwhere:
			WorldManager.I().MakeChain<EventChain_NullwhereTrail3>(firstTime);
			break;
		case EventChainType.halloweenEvent:
			// The flag stays set, but the chain is only built while HalloweenDate returns true.
			if (GameManager.HalloweenDate())
			{
				WorldManager.I().MakeChain<EventChain_HalloweenEvent>(firstTime);
			}
			break;
		}
	}
}
