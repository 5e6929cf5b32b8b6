/*
 * Sets the sprite's sorting order from its height every frame, so sprites lower on screen draw in
 * front.
 */
using UnityEngine;

[ExecuteAlways]
[RequireComponent(typeof(SpriteRenderer))]
public class YSort : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    [Header("Offset")]
    public int offset = 400;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        // Ten orders per world unit. For example, y = 2 gives -20 + 400 = 380. The clamp limits
        // distinct orders to y between -460 and 40.
        int calculated = Mathf.RoundToInt(-transform.position.y*10) + offset;
        calculated = Mathf.Clamp(calculated, 0, 5000);
        spriteRenderer.sortingOrder = calculated;
    }
}
