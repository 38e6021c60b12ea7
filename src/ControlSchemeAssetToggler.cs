/*
 * Keeps an object or its components active only under the control schemes listed in disableIfNot,
 * re-checking whenever MetaManager reports a scheme switch.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ControlSchemeAssetToggler : MonoBehaviour
{
	public void Awake()
	{
		MetaManager.I().controlSwitchDelegate += this.Switch;
		this.Switch();
	}

	public void Switch()
	{
		if (this == null)
		{
			return;
		}
		// Stays true when the current scheme is absent from the list, so an empty list always
		// disables.
		bool flag = true;
		for (int i = 0; i < this.disableIfNot.Length; i++)
		{
			if (this.disableIfNot[i] == MetaManager.I().ControlScheme())
			{
				flag = false;
				break;
			}
		}
		if (!this.componentsInstead)
		{
			base.gameObject.SetActive(!flag);
			return;
		}
		foreach (Component component in this.components)
		{
			if (this.toggleComponents)
			{
				MonoBehaviour monoBehaviour = component as MonoBehaviour;
				if (monoBehaviour != null)
				{
					monoBehaviour.enabled = !flag;
				}
			}
			else if (flag)
			{
				// Destroying is permanent: switching back to a listed scheme does not restore
				// these components.
				UnityEngine.Object.Destroy(component);
			}
		}
	}

	public DeveloperSettings.ControlScheme[] disableIfNot;

	public bool componentsInstead;

	public bool toggleComponents;

	public Component[] components;
}
