/*
 * Electrical terminal. A terminal that starts active searches, on every physics step, through
 * chains of touching creatures for a path to LinkedTerminal. Its Neighbours list is kept up to
 * date by collisions with clickable creatures, and each connexion has its own Neighbours list.
 * Every connexion the search reaches is marked electrocuted. When a connexion whose
 * ConnectedTerminal is LinkedTerminal is found, that terminal is activated, which in turn
 * activates its ElemToActivate list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TerminalBehaviour : ActivableBehaviour
{
	private void Awake()
	{
		this.FXManager = base.GetComponent<FXManager>();
		this.mAudioSource = base.GetComponent<AudioSource>();
	}

	private void Start()
	{
		base.ToggleItem();
		// Only a terminal that is active at start runs the search. Inactive ones just wait to be
		// reached.
		if (!this.Active)
		{
			return;
		}
		this.FXManager.StartFX(FXENUM.TERMINAL_ACTIVATED);
		base.StartCoroutine(this.TryToReachB());
	}

	public override void Activate()
	{
		if (this.Active)
		{
			return;
		}
		this.Active = true;
		base.ToggleItem();
		this.FXManager.StartFX(FXENUM.TERMINAL_ACTIVATED);
		foreach (ActivableBehaviour activableBehaviour in this.ElemToActivate)
		{
			activableBehaviour.Activate();
		}
	}

	/// <summary>
	/// Depth-first search through the list. The shared Visited list stops loops and repeat visits.
	/// The search returns at the first connexion linked to LinkedTerminal, so connexions after it
	/// in the search order are neither visited nor marked electrocuted this step.
	/// </summary>
	private bool BIsPresent(List<ConnexionBehaviour> list)
	{
		foreach (ConnexionBehaviour connexionBehaviour in list)
		{
			if (!this.Visited.Contains(connexionBehaviour))
			{
				this.Visited.Add(connexionBehaviour);
				connexionBehaviour.UpdateElectrocutedState(true);
				if (connexionBehaviour.ConnectedTerminal != null && connexionBehaviour.ConnectedTerminal == this.LinkedTerminal)
				{
					connexionBehaviour.ConnectedTerminal.Activate();
					return true;
				}
				if (this.BIsPresent(connexionBehaviour.Neighbours))
				{
					return true;
				}
			}
		}
		return false;
	}

	private IEnumerator TryToReachB()
	{
		WaitForFixedUpdate delay = new WaitForFixedUpdate();
		for (;;)
		{
			// Resets last step's marks. Connexions reached again are set back to true by the new
			// search.
			foreach (ConnexionBehaviour connexionBehaviour in this.Visited)
			{
				connexionBehaviour.UpdateElectrocutedState(false);
			}
			// The old set is kept so that creatures that left the chain still get their cleared
			// state applied below.
			this.PreviousVisited = this.Visited.ToList();
			this.Visited.Clear();
			if (this.BIsPresent(this.Neighbours))
			{
				// Activate returns early while this terminal is already active.
				this.Activate();
			}
			// Applying both the old set and the new set covers creatures that dropped out as well
			// as creatures still in the chain. A connexion found in both sets is applied twice.
			foreach (ConnexionBehaviour connexionBehaviour in this.PreviousVisited)
			{
				connexionBehaviour.ApplyElectrocutedState();
			}
			foreach (ConnexionBehaviour connexionBehaviour in this.Visited)
			{
				connexionBehaviour.ApplyElectrocutedState();
			}
			this.PreviousVisited.Clear();
			yield return delay;
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.gameObject.CompareTag("EntityOnClick"))
		{
			ConnexionBehaviour connexionBehaviour = collision.gameObject.GetComponent<EntityBehaviour>().ConnexionBehaviour;
			// The null check and the Contains check keep entries unique and skip creatures with no
			// connexion.
			if (connexionBehaviour && !this.Neighbours.Contains(connexionBehaviour))
			{
				this.Neighbours.Add(connexionBehaviour);
			}
		}
	}

	private void OnCollisionExit2D(Collision2D collision)
	{
		if (collision.gameObject.CompareTag("EntityOnClick"))
		{
			ConnexionBehaviour connexionBehaviour = collision.gameObject.GetComponent<EntityBehaviour>().ConnexionBehaviour;
			if (connexionBehaviour && this.Neighbours.Contains(connexionBehaviour))
			{
				this.Neighbours.Remove(connexionBehaviour);
			}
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
		foreach (ActivableBehaviour activableBehaviour in this.ElemToActivate)
		{
			activableBehaviour.Desactivate();
		}
	}

	[SerializeField]
	private TerminalBehaviour LinkedTerminal;

	[SerializeField]
	private List<ConnexionBehaviour> Neighbours = new List<ConnexionBehaviour>();

	[SerializeField]
	private List<ActivableBehaviour> ElemToActivate = new List<ActivableBehaviour>();

	private FXManager FXManager;

	private AudioSource mAudioSource;

	private List<ConnexionBehaviour> Visited = new List<ConnexionBehaviour>();

	private List<ConnexionBehaviour> PreviousVisited = new List<ConnexionBehaviour>();
}
