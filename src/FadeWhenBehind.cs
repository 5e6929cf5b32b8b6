/*
 * Makes this sprite semi-transparent while a collider tagged Player is inside its trigger, and
 * restores the color captured at Awake when that collider leaves.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FadeWhenBehind : MonoBehaviour
{
    public float fadeAlpha = 0.4f;

    private SpriteRenderer spriteRenderer;
    private Color originalColor;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        originalColor = spriteRenderer.color;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Color c = spriteRenderer.color;
            c.a = fadeAlpha;
            spriteRenderer.color = c;
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Restores the whole Awake color, so any tint set on the renderer after Awake is
            // reverted too.
            spriteRenderer.color = originalColor;
        }
    }
}
