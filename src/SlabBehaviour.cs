/*
 * Pressure plate that counts creatures tagged Entity inside its trigger. Every 0.2 s it compares
 * that count with NumberEntityToActivate and shows the count in a text field. When the threshold
 * is reached it activates, and with it the ElemToActivate list; when the count falls below the
 * threshold it deactivates. A creature that steps on and off between two polls is never counted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlabBehaviour : ActivableBehaviour
{
	private void Awake()
	{
		this.FXManager = base.GetComponent<FXManager>();
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
	}

	private void Start()
	{
		// This replaces the renderer found in Awake with the first one found on this object or its
		// children.
		this.spriteRenderer = base.GetComponentInChildren<SpriteRenderer>();
		base.StartCoroutine(this.UpdateState());
		this.totalCounterPinguin.text = this.NumberEntityToActivate.ToString();
		base.ToggleItem();
	}

	private IEnumerator UpdateState()
	{
		WaitForSeconds delay = new WaitForSeconds(0.2f);
		for (;;)
		{
			// Example: with a threshold of 10, the slab is on with 10 or more creatures; at 9 it
			// is off.
			bool enoughEntities = this.NumberEntityToActivate <= this.EntityOnTheSlab.Count;
			this.infoCounterPinguin.text = this.EntityOnTheSlab.Count.ToString();
			// Activate or Desactivate runs only when the state changes, so effects and the linked
			// items fire once per change.
			if (enoughEntities != this.Active && enoughEntities)
			{
				this.Activate();
			}
			else if (enoughEntities != this.Active && !enoughEntities)
			{
				this.Desactivate();
			}
			this.Active = enoughEntities;
			yield return delay;
		}
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		// The Contains check stops a second collider on the same creature from counting it twice.
		if (other.CompareTag("Entity") && !this.EntityOnTheSlab.Contains(other.gameObject))
		{
			this.EntityOnTheSlab.Add(other.gameObject);
		}
	}

	private void OnTriggerExit2D(Collider2D collision)
	{
		if (collision.CompareTag("Entity") && this.EntityOnTheSlab.Contains(collision.gameObject))
		{
			this.EntityOnTheSlab.Remove(collision.gameObject);
		}
	}

	public override void Activate()
	{
		if (this.Active)
		{
			return;
		}
		this.Active = true;
		base.ToggleItem();
		this.FXManager.StartFX(FXENUM.SLAB_ACTIVATED);
		foreach (ActivableBehaviour activableBehaviour in this.ElemToActivate)
		{
			activableBehaviour.Activate();
		}
	}

	public override void Desactivate()
	{
		if (!this.Active)
		{
			return;
		}
		this.Active = false;
		base.ToggleItem();
		this.FXManager.StartFX(FXENUM.SLAB_DESACTIVATED);
		foreach (ActivableBehaviour activableBehaviour in this.ElemToActivate)
		{
			activableBehaviour.Desactivate();
		}
	}

	private FXManager FXManager;

	private SpriteRenderer spriteRenderer;

	public Text infoCounterPinguin;

	public Text totalCounterPinguin;

	public List<ActivableBehaviour> ElemToActivate = new List<ActivableBehaviour>();

	[SerializeField]
	private int NumberEntityToActivate = 10;

	private List<GameObject> EntityOnTheSlab = new List<GameObject>();
}
