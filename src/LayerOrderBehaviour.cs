/*
 * Re-sorts the sprite every frame so sprites higher on screen draw behind lower ones.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class LayerOrderBehaviour : MonoBehaviour
{
    private Camera MainCamera;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        MainCamera = Camera.main;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void LateUpdate()
    {
        // Example: a top edge at screen y 300 gives sorting order -300.
        spriteRenderer.sortingOrder = (int)MainCamera.WorldToScreenPoint(spriteRenderer.bounds.max).y * -1;
    }
}
