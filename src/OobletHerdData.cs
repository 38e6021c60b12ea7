/*
 * Holds the settings for one wild herd and builds its members: GetOoblets picks a single species
 * from the biome, then clones that species' first default stats once per herd member, marking each
 * as wild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OobletHerdData : ScriptableObject
{
	public OobletStats[] GetOoblets()
	{
		OobletSpecies oobletSpecies = OobletSpecies.none;
		switch (this.biome)
		{
		case Biome.forceSpecificSpecies:
			oobletSpecies = this.specificSpecies;
			break;
		case Biome.wildlands:
		{
			// Weighted pool: each deposited ooblet is added twice and each history entry once, so
			// with one deposited A and history [B] the pool is [A, A, B] and A is drawn two times
			// in three.
			List<OobletSpecies> list = new List<OobletSpecies>();
			if (OobletManager.I().depositedOobletsInWildlands != null)
			{
				for (int i = 0; i < OobletManager.I().depositedOobletsInWildlands.Count; i++)
				{
					list.Add(OobletManager.I().depositedOobletsInWildlands[i].oobletType.species);
					list.Add(OobletManager.I().depositedOobletsInWildlands[i].oobletType.species);
				}
			}
			if (OobletManager.I().wildlandsHistory != null)
			{
				for (int j = 0; j < OobletManager.I().wildlandsHistory.Count; j++)
				{
					list.Add(OobletManager.I().wildlandsHistory[j]);
				}
			}
			if (list.Count != 0)
			{
				oobletSpecies = list[UnityEngine.Random.Range(0, list.Count)];
			}
			break;
		}
		default:
			oobletSpecies = OobletLibrary.Get().GetRandomSpeciesForWorld(this.biome);
			break;
		}
		if (oobletSpecies == OobletSpecies.none)
		{
			// Fallback when no species was chosen, such as an empty wildlands pool.
			oobletSpecies = OobletSpecies.clomper;
		}
		OobletStats[] array = new OobletStats[this.quantity.Get()];
		for (int k = 0; k < array.Length; k++)
		{
			OobletStats oobletStats = OobletLibrary.Get().GetOobletType(oobletSpecies).defaultStats[0].Clone();
			oobletStats.status = OobletStats.Status.wildOoblet;
			if (this.accessory != null)
			{
				oobletStats.accessories = new List<OobletAccessory>();
				oobletStats.accessories.Add(this.accessory);
			}
			if (k == 0)
			{
				oobletStats.RandomizeVariation(false, false);
			}
			else
			{
				// Later members copy the first member's rolled rarity, which relies on index 0
				// being filled before the rest.
				oobletStats.rarity = array[0].rarity;
			}
			if (this.biome == Biome.wildlands)
			{
				// Wildlands herds are forced to common after the rarity step above.
				oobletStats.rarity = OobletSpeciesData.SpeciesVariation.Rarity.common;
			}
			oobletStats.level = 3;
			oobletStats.FillHP();
			array[k] = oobletStats;
		}
		return array;
	}

	public void GenerateRads()
	{
	}

	public Biome biome;

	public OobletSpecies specificSpecies;

	public NumberLibrary.Radius[] triggerRadii;

	public NumberLibrary.MinMaxInt quantity;

	public OobletAccessory accessory;

	public bool isEventChainHerd;

	public Vector3[] runAroundPoints;

	public bool timid;
}
