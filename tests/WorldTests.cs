/*
 * Tests for the hosted player in the world: movement speed and diagonals, which tile is used,
 * tools that damage trees and rocks, picking up dropped items, and sprite helpers. Movement runs
 * through "move x y frames" commands at 0.12 units a frame. The tree starts at (2, 0) and the rock
 * at (-2, 0).
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class WorldTests
{
    static Transform Player => Scene.Find("Player(Clone)").transform;

    /// <summary>
    /// Only x and y are compared, each to two decimal places; z is ignored.
    /// </summary>
    static void AssertAt(float x, float y, Transform t)
    {
        Assert.Equal(x, t.position.x, 2);
        Assert.Equal(y, t.position.y, 2);
    }

    [Fact]
    public void ThePlayerMovesAtItsSpeedWithNormalisedDiagonalsUnlessTheInventoryIsOpen()
    {
        Scene.Host();
        // 10 frames along x move 1.2 units. The diagonal input (-1, 1) is normalised to about
        // 0.7071 per axis, and times 1.2 gives 0.8485. The animator's Magnitude is 1 for the
        // normalised input.
        Scene.Run("move 1 0 10");
        AssertAt(1.2f, 0, Player);
        Scene.Run("move -1 1 10");
        AssertAt(1.2f - 0.8485f, 0.8485f, Player);
        Assert.Equal(1, Scene.Get<Animator>("Player(Clone)/Top").GetFloat("Magnitude"), 3);

        // With the storage open, the move command changes nothing.
        Scene.Run("key E", "move 1 0 10");
        AssertAt(1.2f - 0.8485f, 0.8485f, Player);
    }

    [Fact]
    public void TheTileToUseIsAtMostOneStepTowardThePointer()
    {
        Scene.Host();
        var engine = Scene.Get<InteractionEngine>("Player(Clone)");
        // From the origin, each axis of the pointer offset is limited to one unit: x 2.5 becomes
        // 1, while y 0.5 is kept. Nothing is there, but after moving to x 1.2 the tree is in
        // reach.
        Scene.Run("mouse 2.5 0.5");
        Assert.Equal(new Vector3(1, 0.5f, 0), engine.GetDirection());
        Assert.Null(engine.GetInteractable());

        Scene.Run("move 1 0 10", "frames 1");
        Assert.Equal("Tree", engine.GetInteractable().name);
    }

    [Fact]
    public void ToolsDamageTheirWorldObjectsAndLockMovementForTheSwing()
    {
        Scene.Host();
        // Alpha5 selects the wood, which does nothing to the tree; Alpha1 selects an axe. The axe
        // swing locks movement and sets UseTool. The tree survives until a later swing and its
        // frames have run, and then movement comes back.
        Scene.Run("move 1 0 10", "mouse 2.5 0.5", "key Alpha5", "lmb", "lmb", "lmb", "key Alpha1", "lmb");
        var movement = Scene.Get<PlayerMovement>("Player(Clone)");
        Assert.False(movement.enabled);
        Assert.True(Scene.Get<Animator>("Player(Clone)/Top").GetBool("UseTool"));
        Scene.Run("lmb", "frames 45");
        Assert.False(movement.enabled);
        Assert.DoesNotContain("Tree destroyed!", Scene.Log);
        Scene.Run("lmb", "frames 52");
        Assert.Contains("Tree destroyed!", Scene.Log);
        Assert.True(movement.enabled);

        // Alpha9 selects an empty slot. Using it logs "Empty" and does not lock movement.
        Scene.Run("key Alpha9", "lmb");
        Assert.Contains("Empty", Scene.Log);
        Assert.True(movement.enabled);

        // The pickaxe lands in index 5, the first empty slot, which Alpha6 selects. Walking 15
        // frames left brings the player within reach of the rock, and two swings destroy it.
        Scene.Manager.Add((ItemSO)WorldObjectDB.Instance.GetWorldObjectByCode("Pickaxe"), 1);
        Scene.Run("key Alpha6", "move -1 0 15", "mouse -1.5 0.5", "lmb", "lmb");
        Assert.Contains("Rock destroyed!", Scene.Log);
    }

    [Fact]
    public void WalkingIntoADroppedItemPutsItBackIntoTheInventory()
    {
        Scene.Host();
        Random.InitState(2);
        Scene.Run($"drag {Scene.UI}/Toolbar/Slot5 {Scene.UI}/Background");
        var dropped = Scene.Find("DroppedItem(Clone)").GetComponent<WorldDroppedItem>();
        Vector2 way = dropped.transform.position;
        string x = way.normalized.x.ToString(CultureInfo.InvariantCulture), y = way.normalized.y.ToString(CultureInfo.InvariantCulture);
        // The player walks along the unit vector toward the drop. The frame count is the distance
        // over 0.12, plus one, so the walk covers at least the full distance. For example, 1.5
        // units gives 13 frames.
        Scene.Run($"move {x} {y} {(int)(way.magnitude / 0.12f) + 1}");

        // Unity's == reports a destroyed object as null.
        Assert.True(dropped == null);
        Assert.Equal("Wood", Scene.Manager.InventorySlots[4].slotData.itemData.objectID);
        Assert.Equal(4, Scene.Manager.InventorySlots[4].slotData.quantity);
    }

    [Fact]
    public void SpriteHelpersFadeSortSnapAndFollow()
    {
        Scene.Host();
        Scene.Run("frames 1");
        var leaves = Scene.Get<SpriteRenderer>("Tree/Leaves");
        AssertAt(2, 0, Scene.Find("Tree").transform);
        AssertAt(-2, 0, Scene.Find("Rock").transform);
        Assert.Equal(385, leaves.sortingOrder);

        // Walking diagonally behind the tree fades its leaves to 0.4 alpha, and walking back
        // restores full alpha. Top follows the player at 0.5 above it.
        Scene.Run("move 1 1 20");
        Assert.Equal(0.4f, leaves.color.a);
        AssertAt(Player.position.x, Player.position.y + 0.5f, Scene.Find("Player(Clone)/Top").transform);
        Scene.Run("move -1 -1 20");
        Assert.Equal(1, leaves.color.a);

        // The rock, moved off the grid to (-2.6, 50.4), snaps to (-3, 50) within two frames, and
        // its Trunk sorting order is 0 at that height.
        Scene.Find("Rock").transform.position = new Vector3(-2.6f, 50.4f);
        Scene.Run("frames 2");
        AssertAt(-3, 50, Scene.Find("Rock").transform);
        Assert.Equal(0, Scene.Get<SpriteRenderer>("Rock/Trunk").sortingOrder);
    }
}
