using UnityEngine;

// === ITEM SYSTEM (Minecraft-style) ===
public class ItemSO : WorldObjectSO
{
    // Item category for inventory organization
    [Header("Item Properties")]
    public ItemCategory category;
    public int maxStack = 1;  // Max stack size (tools = 1, materials = 64, etc.)
    
    public enum ItemCategory
    {
        Material,       // Wood, Stone, Iron
        Consumable,     // Food, Potion
        Tool,           // Pickaxe, Axe
        Weapon,         // Sword, Bow
        Food,           // Bread, Soup
        Seed,           // Farming seeds
        Armor,          // Wearable gear
        QuestItem       // Special items
    }
}
