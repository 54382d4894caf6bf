/*
 * Door that opens when activated and closes when deactivated, driven by slabs or terminals through
 * ElemToActivate. Opening disables its box collider so creatures can pass through, and closing
 * enables it again. The early returns make repeated calls with the same state do nothing, so no
 * sound or FX is replayed.
 */
using System;
using UnityEngine;

public class DoorBehaviour : ActivableBehaviour
{
	private void Awake()
	{
		this.mAnimator = base.GetComponentInChildren<Animator>();
		this.mAudioSource = base.GetComponent<AudioSource>();
		this.mCollider = base.GetComponent<BoxCollider2D>();
		this.mFXManager = base.GetComponent<FXManager>();
		this.mSpriteRenderer = base.GetComponentInChildren<SpriteRenderer>();
	}

	private void Start()
	{
		// Makes the visible items match the Active value set in the inspector, without playing any
		// sound or FX.
		base.ToggleItem();
	}

	public override void Activate()
	{
		if (this.Active)
		{
			return;
		}
		this.Active = true;
		base.ToggleItem();
		this.mAnimator.SetBool("open", true);
		// A slightly random pitch and start offset keep repeated door sounds from sounding
		// identical.
		this.mAudioSource.pitch = UnityEngine.Random.Range(0.95f, 1.1f);
		this.mAudioSource.time = UnityEngine.Random.Range(0f, 0.1f);
		this.mAudioSource.Play();
		this.mCollider.enabled = false;
		this.mFXManager.StartFX(FXENUM.DOOR_ACTIVATED);
	}

	public override void Desactivate()
	{
		if (!this.Active)
		{
			return;
		}
		this.Active = false;
		base.ToggleItem();
		this.mAnimator.SetBool("open", false);
		this.mCollider.enabled = true;
		this.mFXManager.StartFX(FXENUM.DOOR_DESACTIVATED);
	}

	private Animator mAnimator;

	private AudioSource mAudioSource;

	private BoxCollider2D mCollider;

	private FXManager mFXManager;

	private SpriteRenderer mSpriteRenderer;
}
