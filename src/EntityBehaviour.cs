/*
 * Moves one entity by setting rigidbody velocity toward a destination plus an offset that shrinks
 * each physics step, driven by outside GoTo and Stop calls. Stop schedules FinishMovement after
 * 0.9 s, which ends walking and damps leftover velocity in a coroutine. The entity also plays
 * walking and dying audio and flips its sprite at random while not dragged. It fades a selection
 * preview colour with FX. On death it notifies MouseController and GameManager, fades the sprite
 * out and destroys the object after 3 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EntityBehaviour : MonoBehaviour
{
    [SerializeField] public SpriteRenderer spriteRenderer;
    [SerializeField]
    private Animator mAnimator;

    public ConnexionBehaviour ConnexionBehaviour;

    public float Speed = 10;

    public float DampForce = 2;

    private bool PreviewSelected;

    private Coroutine mColorRoutine;

    private Vector3 mOffset;

    /// <summary>
    /// Multiplier on Speed, set by SetSpeed. It starts at 0, which gives zero velocity until it is
    /// set.
    /// </summary>
    private float mPercentSpeed;

    public bool Dead { get; private set; }

    private Rigidbody2D mRigidBody;
    private CircleCollider2D mCollider;

    private FXManager fxManager;

    AudioSource mAudioSource;

    [SerializeField] AudioClip[] DyingSound;
    [SerializeField] AudioClip[] Electrocuted;
    [SerializeField] AudioClip[] Walking;

    bool IsWalking;
    bool IsDragging;

    bool IsRemovingForce;

    /// <summary>
    /// Set by StopSound, which the connexion calls on electrocution, so FixedUpdate does not
    /// restart walking audio. StartSound clears it.
    /// </summary>
    bool SoundStopped;

    private void Awake()
    {
        Dead = false;
        mRigidBody = GetComponent<Rigidbody2D>();
        fxManager = GetComponent<FXManager>();
        mCollider = GetComponent<CircleCollider2D>();
        mAudioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        mAnimator.SetFloat("Offset", UnityEngine.Random.Range(0f, 1f));
        StartCoroutine(RandomFlip());
    }

    public void Die(bool electrocuted = false)
    {
        Dead = true;
        if (DyingSound.Length > 0)
        {
            mAudioSource.playOnAwake = false;
            mAudioSource.clip = DyingSound[UnityEngine.Random.Range(0, DyingSound.Length)];
            mAudioSource.Play();
        }

        MouseController.GetInstance().EntityDied(this);
        GameManagerBehaviour.GetInstance().EntityDied(ConnexionBehaviour);
        fxManager.StartFX(FXENUM.DEATH_ENTITY);
        // Disabling the collider stops further physics contacts. The 3 s delay leaves time for the
        // dying sound and the fade in Update.
        mCollider.enabled = false;
        StopAllCoroutines();
        Destroy(gameObject, 3);
    }

    public void StopSound()
    {
        mAudioSource.Stop();
        SoundStopped = true;
    }

    public void StartSound()
    {
        SoundStopped = false;
    }

    public void ReceivedIce()
    {
        mAnimator.SetTrigger("ReceivedIce");
    }

    public void ThrowIce()
    {
        mAnimator.SetTrigger("ThrowIce");
    }

    float elapsedTime;
    private void Update()
    {
        if (Dead)
        {
            elapsedTime += Time.deltaTime;
            // Alpha reaches 0 after 0.4 s. Lerp clamps its factor, so later frames keep the sprite
            // transparent.
            spriteRenderer.color = Color.Lerp(Color.white, new Color(1,1,1,0), elapsedTime / 0.4f);
        }
    }

    IEnumerator RandomFlip()
    {
        WaitForSeconds delay = new WaitForSeconds(2);
        while (true)
        {
            if (Dead)
            {
                yield break;
            }
            // Random.Range with ints excludes the upper bound, so each 2 s tick flips with a 1 in
            // 5 chance, and never while dragged.
            if (!IsDragging  && UnityEngine.Random.Range(0, 5) == 0)
            {
                spriteRenderer.flipX = !spriteRenderer.flipX;               
            }
            yield return delay;
        }
    }

    private void FixedUpdate()
    {
        if (Dead)
        {
            return;
        }
        if (!IsWalking)
        {
            // While not walking, any velocity is cancelled, except while RemoveForces is easing
            // the entity to rest.
            if (mRigidBody.velocity.magnitude > float.Epsilon && !IsRemovingForce)
            {
                mRigidBody.velocity = Vector3.zero;
            }
        }
        else if(IsWalking)
        {           
            if (Mathf.Abs(Vector3.Distance(transform.position, mDestination + mOffset)) > 0.2f)
            {
                // Dividing by 1.1 each step pulls the offset toward the shared destination: an
                // offset of 1 is about 0.39 after ten steps.
                mOffset /= 1.1f;
                Vector3 direction = mDestination + mOffset - transform.position;      
                spriteRenderer.flipX = direction.x < 0;
                // Example: Speed 10 and a percent of 0.5 give 5 units per second toward the
                // target.
                mRigidBody.velocity = direction.normalized * Speed * mPercentSpeed;
            }
            else
            {
                mRigidBody.MovePosition(mDestination + mOffset);
                mRigidBody.velocity = Vector3.zero;
            }
        }

        if (IsWalking && !mAudioSource.isPlaying && !SoundStopped)
        {
            // A random start time and pitch vary the repeated walking sounds.
            mAudioSource.time = UnityEngine.Random.Range(0f, 0.5f);
            mAudioSource.pitch = UnityEngine.Random.Range(0.95f, 1.05f);
            if(Walking.Length > 0)
                mAudioSource.clip = Walking[UnityEngine.Random.Range(0, Walking.Length)];
            mAudioSource.Play();
        }
        else if(!IsWalking && mAudioSource.isPlaying)
        {
            mAudioSource.Stop();
        }
    }

    public void FinishMovement()
    {
        IsWalking = false;
        StartCoroutine(RemoveForces());
    }

    public void SetSpeed(float speed)
    {
        mPercentSpeed = speed;
    }

    public void SetOffset(Vector3 offset)
    {
        mOffset = offset;
    }

    private Vector3 mDestination;

    public void GoTo(Vector3 Destination)
    {
       if(Dead)
        {
            return;
        }
        // Cancelling a pending FinishMovement lets a new GoTo within 0.9 s of Stop keep the entity
        // walking.
        CancelInvoke("FinishMovement");
        IsWalking = true;
        IsDragging = true;
        mDestination = Destination;
        mAnimator.SetBool("Walking", true);
    }

    public void Stop()
    {
        if (Dead)
        {
            return;
        }
        IsDragging = false;
        Invoke("FinishMovement", 0.9f);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        mRigidBody.velocity = Vector3.zero;
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        mRigidBody.velocity = Vector3.zero;
    }

    IEnumerator RemoveForces()
    {
        IsRemovingForce = true;
        float elapsedTime = 0;
        WaitForFixedUpdate Wait = new WaitForFixedUpdate();
        // Runs each fixed step until speed drops to 0.005 or about a second passes. With DampForce
        // 2 and the target straight ahead, a speed of 4 goes to 2.5, 1.75, then 1.375, approaching
        // 1. In that case the time limit is what ends the loop.
        while (Mathf.Abs(mRigidBody.velocity.magnitude) > 0.005f && elapsedTime <= 1)
        {
            elapsedTime += Time.deltaTime;
            Vector2 Direction = mDestination + mOffset - transform.position;
            spriteRenderer.flipX = Direction.x < 0;
            mRigidBody.velocity += Direction.normalized;
            mRigidBody.velocity /= DampForce;
            yield return Wait;
        }
        mRigidBody.velocity = Vector3.zero;
        mAnimator.SetBool("Walking", false);
        IsRemovingForce = false;
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    public void SetSelectionPreviewOn(Color Preview)
    {
        // The guard keeps repeated calls, issued each physics step during preview, from restarting
        // the fade and FX.
        if (PreviewSelected)
        {
            return;
        }
        PreviewSelected = true;
        // Stopping the running fade keeps two routines from writing the colour at once; the new
        // fade starts from the current colour.
        if (mColorRoutine != null)
        {
            StopCoroutine(mColorRoutine);
        }
        mColorRoutine = StartCoroutine(SetColor(spriteRenderer.color, Preview, 0.3f));
        fxManager.StartFX(FXENUM.SELECTION_ENTITY);
    }

    public void SetSelectionPreviewOff()
    {
        PreviewSelected = false;
        if (mColorRoutine != null)
        {
            StopCoroutine(mColorRoutine);
        }
        mColorRoutine = StartCoroutine(SetColor(spriteRenderer.color, Color.white, 0.3f));
        fxManager.StopFX(FXENUM.SELECTION_ENTITY);
    }

    IEnumerator SetColor(Color Start, Color End, float time)
    {
        float elapsedTime = 0f;

        // The last frame can overshoot time, but Lerp clamps, so the colour ends exactly at End.
        while (elapsedTime <= time)
        {
            elapsedTime += Time.deltaTime;
            spriteRenderer.color = Color.Lerp(Start, End, elapsedTime / time);
            yield return null;
        }
    }
}
