/*
 * Arranges debug sphere hooks behind a moving agent: the object detaches from its parent at Start
 * but copies its position each frame, adds or removes one hook per frame until numberOfHooks is
 * met, and lays hooks in a line behind while the NavMeshAgent moves or in a fan while it stands
 * still.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TestingFollowBabyHook : MonoBehaviour
{
	private void Start()
	{
		this.hooks = new List<Transform>();
		this.parent = base.transform.parent;
		base.transform.parent = null;
	}

	private void Update()
	{
		base.transform.position = this.parent.position;
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, this.parent.rotation, Time.deltaTime * 3f);
		if (this.hooks.Count != this.numberOfHooks)
		{
			if (this.hooks.Count < this.numberOfHooks)
			{
				this.AddHook();
			}
			else
			{
				this.RemoveHook();
			}
		}
		for (int i = 0; i < this.hooks.Count; i++)
		{
			bool flag = this.nma.velocity.sqrMagnitude >= 0.1f;
			float num = 0f;
			if (this.hooks.Count == 1 | flag)
			{
				num = 0f;
			}
			else
			{
				// Fans the hooks across 180 degrees centred behind; with three hooks the step is
				// 90, giving -90, 0 and 90 degrees. A single hook or a moving agent uses 0.
				num = 180f / (float)(this.hooks.Count - 1);
				num *= (float)i;
				num -= 90f;
			}
			Vector3 b = Vector3.back * (flag ? ((float)i * this.spaceBetween) : 1f);
			this.hooks[i].localRotation = Quaternion.Lerp(this.hooks[i].localRotation, Quaternion.Euler(new Vector3(0f, num, 0f)), Time.deltaTime * 3f);
			// Looked up by the name AddHook assigns, so renaming that child breaks this lookup.
			Transform transform = this.hooks[i].Find("trueHook");
			transform.localPosition = Vector3.Lerp(transform.localPosition, b, Time.deltaTime * 3f);
		}
	}

	private void AddHook()
	{
		Transform transform = new GameObject().transform;
		GameObject gameObject = HelperMonkey.DrawSphere(Vector3.back, Color.green, 0.3f, -1f);
		gameObject.gameObject.name = "trueHook";
		gameObject.transform.SetParent(transform, false);
		transform.SetParent(base.transform, false);
		this.hooks.Add(transform);
	}

	private void RemoveHook()
	{
		Transform transform = this.hooks[this.hooks.Count - 1];
		this.hooks.Remove(transform);
		UnityEngine.Object.Destroy(transform.gameObject);
	}

	public Transform parent;

	public int numberOfHooks;

	public List<Transform> hooks;

	public float spaceBetween = 1f;

	public NavMeshAgent nma;
}
