/*
 * Rounds the x and y of the position to the nearest tile multiple every frame, also in edit mode.
 * For example, 2.6 becomes 3 with a tile size of 1.
 */
using UnityEngine;

[ExecuteAlways]
public class TileSnapper : MonoBehaviour
{
    public float tileSize = 1f;

    void LateUpdate()
    {
        SnapToTile();
    }

    void SnapToTile()
    {
        Vector3 pos = transform.position;
        pos.x = Mathf.Round(pos.x / tileSize) * tileSize;
        pos.y = Mathf.Round(pos.y / tileSize) * tileSize;
        transform.position = pos;
    }
}
