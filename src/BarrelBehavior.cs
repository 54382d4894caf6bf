/*
 * Rolling hazard that moves back and forth between two marker transforms, unless IsStatic is set.
 * Its sprite child spins whether it moves or not. When it hits a clickable creature, that creature
 * dies. If the creature's connexion is the current HolderEntity, the held object also dies and the
 * round is lost.
 */
using UnityEngine;

public class BarrelBehavior : MonoBehaviour
{
	private void Awake()
	{
		this.mAudioSource = base.GetComponent<AudioSource>();
		this.mFXManager = base.GetComponent<FXManager>();
		this.spriteRenderer = base.GetComponentInChildren<SpriteRenderer>();
	}

	private void Start()
	{
		// The endpoints are copied once at Start, so moving PointA or PointB later does not change
		// the path.
		this.StartPos = this.PointA.position;
		this.EndPos = this.PointB.position;
		base.transform.position = this.StartPos;
	}

	private void Update()
	{
		if (!this.IsStatic)
		{
			this.PerformMovement();
		}
		this.Rotate();
	}

	private void Rotate()
	{
		this.spriteRenderer.gameObject.transform.Rotate(Vector3.back, Time.deltaTime * this.SpeedSpinning);
	}

	private void PerformMovement()
	{
		this.elapsedTime += Time.deltaTime;
		// At the end of each leg the endpoints swap and the barrel snaps to the new start. With
		// TimeOneWay 2, it goes A to B in 2 s, then B to A in the next 2 s.
		if (this.elapsedTime >= this.TimeOneWay)
		{
			this.elapsedTime = 0f;
			Vector2 previousStart = this.StartPos;
			this.StartPos = this.EndPos;
			this.EndPos = previousStart;
			base.transform.position = this.StartPos;
			return;
		}
		// The ratio stays below 1 here because the check above resets at 1, so LerpUnclamped never
		// overshoots.
		base.transform.position = Vector2.LerpUnclamped(this.StartPos, this.EndPos, this.elapsedTime / this.TimeOneWay);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.collider.tag == "EntityOnClick")
		{
			EntityBehaviour entity = collision.gameObject.GetComponent<EntityBehaviour>();
			entity.Die(false);
			// The creature dies first. This check only decides whether its death also ends the
			// round.
			if (ObjectBehaviour.GetInstance().HolderEntity == entity.ConnexionBehaviour)
			{
				ObjectBehaviour.GetInstance().Die();
				GameManagerBehaviour.GetInstance().GameOver();
			}
		}
	}

	public bool IsStatic;

	public Transform PointA;

	public Transform PointB;

	private Vector2 StartPos;

	private Vector2 EndPos;

	public float TimeOneWay = 2f;

	private float elapsedTime;

	private AudioSource mAudioSource;

	private FXManager mFXManager;

	private SpriteRenderer spriteRenderer;

	public float SpeedSpinning = 100f;
}
