using UnityEngine;

[CreateAssetMenuAttribute(fileName = "NewObject", menuName = "WorldObject/Object")]
public class ObjectSO : WorldObjectSO
{
    // Interaction settings
    [Header("Interaction Settings")]
    public InteractionType[] possibleInteractions;
    [Header("Object Settings")]
    public bool destructible = true;
    public int maxHitPoints = 1;
    public bool respawnable = false;
    public float respawnTime = 60f;  // Seconds until respawn
    
    // Drops on break/interact
    [Header("Drops")]
    public ItemSO[] dropItems;       // Items dropped when broken/harvested
    public Vector2Int[] dropRanges;  // Min-Max per item (e.g., Vector2Int(2, 5) = 2-5 items)
    
    // Visual & Audio feedback
    [Header("Visual Feedback")]
    public GameObject hitEffectPrefab;
    public GameObject destroyEffectPrefab;
    public AudioClip interactSound;
    public AudioClip destroySound;

    public enum InteractionType
    {
        None,
        Chop,           // Axe needed
        Mine,           // Pickaxe needed
        Gather,         // Basket/hand harvest
        Open,           // Containers (chest, barrel)
        Custom          // Special logic
    }
}
