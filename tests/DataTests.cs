/*
 * Unit tests for the data assets. One test builds a WorldObjectDB on an inactive object so its
 * list is in place before the component wakes, then looks objects up by code. The other checks
 * CraftSO ingredient counting against a dictionary of held quantities.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void WorldObjectDBLooksUpByCodeAndTheLaterAssetWins()
    {
        var first = ScriptableObject.CreateInstance<ItemSO>();
        first.objectID = "Wood";
        var later = ScriptableObject.CreateInstance<ItemSO>();
        later.objectID = "Wood";
        var rock = ScriptableObject.CreateInstance<ObjectSO>();
        rock.objectID = "Rock";
        Host.NewScene();
        var go = new GameObject("WorldObjectDB");
        // The object stays inactive while allObjects is assigned, so the component's start-up code
        // runs only on activation, with the full array already set.
        go.SetActive(false);
        go.AddComponent<WorldObjectDB>().allObjects = new WorldObjectSO[] { first, rock, later };
        go.SetActive(true);

        Assert.Same(rock, WorldObjectDB.Instance.GetWorldObjectByCode("Rock"));
        // Both "Wood" assets share one code, and the lookup returns the one later in the array; an
        // unknown code gives null.
        Assert.Same(later, WorldObjectDB.Instance.GetWorldObjectByCode("Wood"));
        Assert.Null(WorldObjectDB.Instance.GetWorldObjectByCode("Gold"));
    }

    [Fact]
    public void CraftSOChecksEachIngredient()
    {
        var wood = ScriptableObject.CreateInstance<ItemSO>();
        var stone = ScriptableObject.CreateInstance<ItemSO>();
        var craft = ScriptableObject.CreateInstance<CraftSO>();
        craft.ingredients.Add(new CraftSO.Ingredient { item = wood, quantity = 3 });
        // Stone keeps its default quantity: one stone is enough, but a dictionary with no stone
        // key fails even when there is plenty of wood.
        craft.ingredients.Add(new CraftSO.Ingredient { item = stone });

        Assert.True(craft.CanCraft(new Dictionary<ItemSO, int> { [wood] = 3, [stone] = 1 }));
        Assert.False(craft.CanCraft(new Dictionary<ItemSO, int> { [wood] = 2, [stone] = 1 }));
        Assert.False(craft.CanCraft(new Dictionary<ItemSO, int> { [wood] = 5 }));
    }
}
