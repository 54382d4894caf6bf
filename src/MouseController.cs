/*
 * Turns mouse input into group movement through a SelectingState machine. A click enters SIZING,
 * where a circle grows over TimeAnimation while FixedUpdate circle-casts to preview the entities
 * under it. Releasing the button fixes the radius and cursor position and enters RAYCASTING, where
 * one physics step's cast picks the carried entities and switches to DRAGGING. While dragging, the
 * circle follows the cursor and entities are repeatedly sent to it; the next click enters
 * RELEASING, which stops them and returns to INITIAL. GetInstance exposes the instance stored in
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public enum SelectingState
{
    INITIAL,
    SIZING,
    RAYCASTING,
    DRAGGING,
    RELEASING
}

public class MouseController: MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer CircleSprite;

    [SerializeField]
    private Transform CircleTransform;

    [Range(0,50)]
    public float CircleRange;
    
    [Range(0.1f, 10f)]
    public float TimeAnimation;

    /// <summary>
    /// Seconds between GoTo refreshes while dragging; its default of 0 refreshes every frame.
    /// </summary>
    [Range(0.01f, 1f)]
    [HideInInspector]
    public float SmoothMovement;

    /// <summary>
    /// Speed multipliers, lerped by an entity's distance from the circle centre relative to
    /// CircleRadius; see SetSpeedEntity.
    /// </summary>
    public float MinSpeedPercent = 0.5f;

    public float MaxSpeedPercent = 1f;

    public Color PreviewColor;

    public LayerMask LayerToSelect;

    private float CircleRadius;

    private SelectingState SelectingState;

    private float ElapsedTimeCircle;

    private float ElapsedTimeMovement;

    private Ray MouseRay;

    private Vector3 MaxScale;

    private Camera mainCamera;

    public bool EnableControl { get; set; }

    private List<EntityBehaviour> EntitiesCarried = new List<EntityBehaviour>();

    /// <summary>
    /// Cursor position at button release, so the final cast in FixedUpdate uses where the circle
    /// was, not where the mouse has moved since.
    /// </summary>
    private Vector3 MousePositionForFinalRayCast;

    AudioSource mAudioSource;

    [SerializeField] AudioClip DragSound;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(instance);
        }

        EnableControl = true;

        SelectingState = SelectingState.INITIAL;
        // The circle's full scale is read from CircleRange only here, so later changes to
        // CircleRange alter the radius but not the drawn size.
        MaxScale = new Vector3(CircleRange, CircleRange,CircleRange);
        mainCamera = Camera.main;
        mAudioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        CircleSprite.gameObject.SetActive(false);
    }

    private void Update()
    {
        if(!EnableControl)
        {
            // Losing control mid-drag releases the carried entities at once.
            if(SelectingState == SelectingState.DRAGGING)
            {
                SelectingState = SelectingState.RELEASING;
                Release();
            }
            return;
        }
        bool LeftClickHeld = Input.GetMouseButton(0);
        bool LeftClick = Input.GetMouseButtonDown(0);
        PerformClick(LeftClickHeld, LeftClick);
        PerformCirclePosition();
        AnimateCircle();
        // Release runs last, so a click that set RELEASING in PerformClick is handled in the same
        // frame.
        Release();
    }

    private void FixedUpdate()
    {
        if (SelectingState == SelectingState.SIZING)
        {
            PerformRayCastPreview();
        }
        else if(SelectingState == SelectingState.RAYCASTING)
        {
            PerformRayCastSelection();
        }
    }
    private void PerformClick(bool LeftClickHeld, bool LeftClick)
    {
        switch(SelectingState)
        {
            case SelectingState.INITIAL:
                {
                    if (LeftClick)
                    {
                        SelectingState = SelectingState.SIZING;
                        ElapsedTimeCircle = 0;
                        PerformCirclePosition(true);
                    }
                    break;
                }
            case SelectingState.SIZING:
                {
                    if (!LeftClick && !LeftClickHeld)
                    {
                        SelectingState = SelectingState.RAYCASTING;
                        // The radius is half of CircleRange scaled by hold time and clamped at
                        // full. With CircleRange 10 and TimeAnimation 2, a 1 s hold gives 2.5 and
                        // a 3 s hold gives 5.
                        CircleRadius = Mathf.Clamp01(ElapsedTimeCircle / TimeAnimation) * CircleRange * 0.5f;
                        CircleSprite.gameObject.SetActive(false);
                        MousePositionForFinalRayCast = Input.mousePosition;
                    }
                    break;
                }
            // RAYCASTING and RELEASING have no case here; FixedUpdate and Release advance them.
            case SelectingState.DRAGGING:
                {
                    if (LeftClick)
                    {
                        SelectingState = SelectingState.RELEASING;
                    }
                    break;
                }
        }
    }
    
    public void EntityDied(EntityBehaviour entity)
    {
        EntitiesCarried.Remove(entity);
        // Once no carried entity remains, selection restarts from INITIAL whatever the current
        // state.
        if(EntitiesCarried.Count == 0)
        {
            SelectingState = SelectingState.INITIAL;
        }
    }

    private void PerformCirclePosition(bool force = false)
    {
        if (SelectingState == SelectingState.DRAGGING || force)
        {
            Vector2 MousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            CircleTransform.position = new Vector3(MousePosition.x,
                                             MousePosition.y, 0);

            if (SelectingState == SelectingState.DRAGGING)
            {
               
                if (ElapsedTimeMovement >= SmoothMovement)
                {
                    ElapsedTimeMovement = 0f;
                    // Every carried entity gets the cursor position as its new destination, and
                    // each adds its own shrinking offset.
                    foreach (EntityBehaviour entity in EntitiesCarried)
                    {
                        SetDirectionToEntity(entity);
                    }
                }
                ElapsedTimeMovement += Time.deltaTime;
            }
          
        }
    }

    private void AnimateCircle()
    {
        if (SelectingState != SelectingState.SIZING)
        {
            return;
        }
        ElapsedTimeCircle += Time.deltaTime;
        // Past TimeAnimation, the scale and radius keep the last frame's values; PerformClick
        // recomputes the full radius on release.
        if (ElapsedTimeCircle >= TimeAnimation)
        {
            return;
        }
        CircleSprite.transform.localScale = Vector3.Lerp(Vector3.zero, MaxScale, ElapsedTimeCircle / TimeAnimation);
        CircleSprite.gameObject.SetActive(true);
        CircleRadius = ElapsedTimeCircle /TimeAnimation * CircleRange * 0.5f;
    }

    private void Release()
    {
        if (SelectingState != SelectingState.RELEASING)
        {
            return;
        }
        foreach (EntityBehaviour entity in EntitiesCarried)
        {
            entity.Stop();
        }
        EntitiesCarried.Clear();
        SelectingState = SelectingState.INITIAL;
    }

    private RaycastHit2D[] PerformRayCast()
    {
      
        MouseRay = mainCamera.ScreenPointToRay(SelectingState == SelectingState.RAYCASTING ? MousePositionForFinalRayCast : Input.mousePosition);
        // The circle cast starts at the ray's origin and travels up to 5 units along its
        // direction, hitting only LayerToSelect.
        return Physics2D.CircleCastAll(MouseRay.origin, CircleRadius, MouseRay.direction,
                                        5f, LayerToSelect);
    }

    private void PerformRayCastPreview()
    {
        RaycastHit2D[] hits = PerformRayCast();  

        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider.CompareTag("EntityOnClick"))
            {
                EntityBehaviour entity = hit.collider.gameObject.GetComponent<EntityBehaviour>();
                // Entities are only added while sizing; the final cast rebuilds the list.
                if (entity && !EntitiesCarried.Contains(entity))
                {
                    EntitiesCarried.Add(entity);
                }
            }
        }
        SetPreviewOn();
    }

    private void PerformRayCastSelection()
    {
        RaycastHit2D[] hits = PerformRayCast();          
        SelectingState = SelectingState.DRAGGING;
        // Preview is switched off for every previewed entity before the list is cleared. Only a
        // cast with no hits returns to INITIAL; hits without the EntityOnClick tag leave DRAGGING
        // with nothing carried.
        SetPreviewOff();
        EntitiesCarried.Clear();
        if (hits.Length == 0 )
        {
            SelectingState = SelectingState.INITIAL;
            return;
        }
        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider.CompareTag("EntityOnClick"))
            {
                EntityBehaviour entity = hit.collider.gameObject.GetComponent<EntityBehaviour>();
                if (entity)
                {
                    EntitiesCarried.Add(entity);
                }
            }
        }
        // The drag sound plays only when five or more entities are picked up.
        if(EntitiesCarried.Count >= 5)
        {
            mAudioSource.clip = DragSound;
            mAudioSource.Play();
        }
        // Speed and offset are fixed once at pickup, measured from the circle centre.
        foreach (EntityBehaviour entity in EntitiesCarried)
        {
            SetSpeedEntity(entity);
            SetOffsetToEntity(entity);
        }
    }

    private void SetOffsetToEntity(EntityBehaviour entity)
    {
        entity.SetOffset(entity.transform.position - CircleTransform.position);
    }

    private void SetDirectionToEntity(EntityBehaviour entity)
    {
        entity.GoTo(CircleTransform.position);
    }

    private void SetSpeedEntity(EntityBehaviour entity)
    {
        float distance = Vector3.Distance(entity.transform.position, CircleTransform.position);
        // Example: Min 0.5, Max 1 and radius 2 give 0.75 at distance 1. Lerp clamps, so anything
        // at or beyond the radius gets Max.
        float PercentSpeed = Mathf.Lerp(MinSpeedPercent,MaxSpeedPercent,distance / CircleRadius);
        entity.SetSpeed(PercentSpeed);
    }

    private void SetPreviewOn()
    {
        foreach (EntityBehaviour entity in EntitiesCarried)
        {
            entity.SetSelectionPreviewOn(PreviewColor);
        }
    }

    private void SetPreviewOff()
    {
        foreach (EntityBehaviour entity in EntitiesCarried)
        {
            entity.SetSelectionPreviewOff();
        }
    }

    private static MouseController instance;

    public static MouseController GetInstance()
    {
        return instance;
    }
}
