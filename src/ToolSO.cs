using UnityEngine;

[CreateAssetMenuAttribute(fileName = "New Tool", menuName = "WorldObject/Item/Tool")]
public class ToolSO : ItemSO
{
    [Header("Tool Properties")]
    public ToolType toolType;

    [Header("Visual & Audio")]
    public GameObject toolPrefab;    // 3D holding prefab
    public AnimationClip useAnimation;
    public AudioClip useSound;

    public int durability = 100;
    public float efficiency = 1f;  // Damage/resource multiplier
    public int powerLevel = 1;    // Tier: 1=Basic, 2=Iron, 3=Diamond
    
    public enum ToolType
    {
        Pickaxe,    // Mine stone/metal
        Axe,        // Chop wood/tree
        Shovel,     // Dig soft blocks
        Hoe,        // Farming ground
        Hammer      // Build structures
    }
}
