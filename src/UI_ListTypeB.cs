/*
 * Pools prefab clones with a parallel list of disused flags. AddOne reuses the first slept object
 * or instantiates a new one. SleepThis marks an object reusable and deactivates it if
 * disableDisused is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ListTypeB : MonoBehaviour
{

	public List<GameObject> items;
	private List<bool> disused;
	public GameObject prefab;
	public bool disableDisused;

	private void Awake()
	{
		prefab.SetActive(false);
	}

	public GameObject AddOne()
	{
		int disused_index = GetDisused();
		GameObject g = null;
		if (disused_index != -1)
		{
			g = items[disused_index];
		}

		if (g == null)
		{
			g = GetNew();
		}

		if (disused_index != -1)
		{
			disused[disused_index] = false;
		}

		// Reactivated because a slept object may have been deactivated.
		g.SetActive(true);
		return g;
	}

	public void SleepThis(GameObject go)
	{
		disused[items.IndexOf(go)] = true;
		if (disableDisused)
			go.SetActive(false);
	}

	private GameObject GetNew()
	{
		GameObject g = Instantiate(prefab);
		g.transform.SetParent(prefab.transform.parent, false);

		// Both lists are created together so their indices stay parallel.
		if (items == null || items.Count == 0)
		{
			items = new List<GameObject>();
			disused = new List<bool>();
		}

		items.Add(g);
		disused.Add(false);
		return g;
	}

	private int GetDisused()
	{
		if (items == null)
			return -1;

		for (int i = 0; i < items.Count; i++)
		{
			if (disused[i] == true)
				return i;
		}

		return -1;
	}
}
