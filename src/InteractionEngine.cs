/*
 * Picks the tile next to the player in the direction of the mouse and finds what lies on it. Every
 * LateUpdate recomputes the tile and draws a debug outline of it. GetDirection and GetInteractable
 * then report on the most recent frame's tile.
 */
using UnityEngine;
using Unity.Netcode;

public class InteractionEngine : MonoBehaviour
{
    public LayerMask interactableMask;
    public float tileSize = 1f;

    private Vector3 dir;
    private Transform player;
    private Vector3 snappedTilePos;

    void Awake()
    {
        player = transform;
    }

    void LateUpdate()
    {
        SnapToMouseTile();

        Vector2 boxSize = new Vector2(tileSize, tileSize);
        // snappedTilePos is the tile's bottom-left corner, so half a tile is added on each axis to
        // get its center.
        Vector3 centerPos = snappedTilePos + new Vector3(tileSize * 0.5f, tileSize * 0.5f, 0);
        DebugDrawBox(centerPos, boxSize, Color.green, 0.1f);
    }

    void SnapToMouseTile()
    {
        if (player == null)
        {
            return;
        }

        Vector3 mouseScreenPos = Input.mousePosition;
        // Sets the depth to the distance from the camera to the player's plane, so the screen
        // point converts to a world point on that plane.
        mouseScreenPos.z = Mathf.Abs(Camera.main.transform.position.z - transform.position.z);
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(mouseScreenPos);

        dir = mouseWorldPos - player.position;
        // Each axis is capped at one tile, so the chosen tile is at most one step away, diagonals
        // included. For example, with the player at (2.3, 4.7) and the mouse at (5, 4.7), dir
        // becomes (1, 0) and the floored tile is (3, 4).
        dir.x = Mathf.Clamp(dir.x, -tileSize, tileSize);
        dir.y = Mathf.Clamp(dir.y, -tileSize, tileSize);

        float snappedX = Mathf.Floor((player.position.x + dir.x) / tileSize) * tileSize;
        float snappedY = Mathf.Floor((player.position.y + dir.y) / tileSize) * tileSize;
        snappedTilePos = new Vector3(snappedX, snappedY, player.position.z);
    }

    void DebugDrawBox(Vector2 center, Vector2 size, Color color, float duration = 0f)
    {
        Vector2 half = size * 0.5f;
        Vector2 p1 = center + new Vector2(-half.x, half.y);  
        Vector2 p2 = center + new Vector2(half.x, half.y);   
        Vector2 p3 = center + new Vector2(half.x, -half.y);  
        Vector2 p4 = center + new Vector2(-half.x, -half.y);  

        Debug.DrawLine(p1, p2, color, duration);
        Debug.DrawLine(p2, p3, color, duration);
        Debug.DrawLine(p3, p4, color, duration);
        Debug.DrawLine(p4, p1, color, duration);
    }

    public Vector3 GetDirection()
    {
        return dir;
    }

    public Collider2D GetInteractable()
    {
        // Tests a full-tile box at the tile's center against only the interactableMask layers. It
        // returns one overlapping collider, or null if there is none.
        return Physics2D.OverlapBox(snappedTilePos + new Vector3(tileSize * 0.5f, tileSize * 0.5f, 0), new Vector2(tileSize, tileSize), 0f, interactableMask);
    }
}
