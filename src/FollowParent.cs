/*
 * Keeps this object at its target's position plus offset every frame, in the editor as well as in
 * play mode.
 */
using UnityEngine;

[ExecuteAlways]
public class FollowParent : MonoBehaviour
{
    [Header("Follow Settings")]
    public Transform target;

    public Vector3 offset = Vector3.zero;

    /// <summary>
    /// Reset runs when the component is first added or reset in the editor, so the target defaults
    /// to the parent.
    /// </summary>
    void Reset()
    {
        if (target == null && transform.parent != null)
        {
            target = transform.parent; 
        }
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position + offset;
        }
    }
}
