/*
 * Recipe asset pairing ingredient items and counts with an output item and amount; CanCraft tests
 * those ingredients against an item-to-count map the caller supplies.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Craft", menuName = "WorldObject/Craft")]
public class CraftSO : ScriptableObject
{
    // Recipe ingredients
    [Header("Recipe Inputs")]
    public List<Ingredient> ingredients = new List<Ingredient>();
    
    // Output item to craft
    [Header("Recipe Output")]
    public ItemSO outputItem;
    public int outputQuantity = 1;
    
    // Crafting settings
    [Header("Crafting Settings")]
    public float craftTime = 1f;
    public bool requiresStation = false;
    public string stationType;  // e.g., "Workbench", "Forge", "Kitchen"
    
    // UI display
    [Header("Optional")]
    public Sprite recipeIcon;
    public string description;
    
    // Check if player has enough materials
    public bool CanCraft(Dictionary<ItemSO, int> inventory)
    {
        foreach (Ingredient ing in ingredients)
        {
            // Fails on a missing item or a short count, e.g. Wood x3 against a map holding 2 Wood;
            // an empty ingredient list passes, and two entries for one item are each checked
            // alone, not summed.
            if (!inventory.ContainsKey(ing.item) || inventory[ing.item] < ing.quantity)
            {
                return false;
            }
        }
        return true;
    }
    
    [System.Serializable]
    public class Ingredient
    {
        public ItemSO item;
        public int quantity = 1;
    }
}
