/*
 * Tests for the inventory UI, driven through typed Scene commands (keys, wheel, clicks, hovers,
 * drags and shift clicks) and direct Add calls. Each test hosts a fresh scene where the player
 * starts with axes in slots 0 to 3 and four wood in slot 4. There are 18 slots: nine toolbar slots
 * and then storage from index 9. Helpers read back slot contents, the held stack and the
 * highlighted slot from the InventoryManager.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    /// <summary>
    /// A slot number is appended to these prefixes. Toolbar names count from 1 but InventorySlots
    /// indices count from 0, so Toolbar5 is index 4 and Storage1 is index 9.
    /// </summary>
    const string Toolbar = Scene.UI + "/Toolbar/Slot", Storage = Scene.UI + "/Storage/Slot";

    static InventorySlot Slot(int index) => Scene.Manager.InventorySlots[index];

    static (string, int) Held => (Scene.Manager.heldItem.item.objectID, Scene.Manager.heldItem.quantity);

    static (string, int) Content(int index) => (Slot(index).slotData.itemData?.objectID, Slot(index).slotData.quantity);

    /// <summary>
    /// The highlighted slot is the one whose image colour equals its selected colour, or -1 when no
    /// slot matches.
    /// </summary>
    static int Selected() => System.Array.FindIndex(Scene.Manager.InventorySlots, s => s.image.color.Equals(s.selected));

    static ItemSO Asset(string code) => (ItemSO)WorldObjectDB.Instance.GetWorldObjectByCode(code);

    [Fact]
    public void KeyETogglesTheStorageAndClearsTheHighlights()
    {
        Scene.Host();
        Scene.Run("key E");
        Assert.True(Scene.Find(Scene.UI + "/Storage").activeSelf);
        // Opening the storage leaves no slot highlighted.
        Assert.Equal(-1, Selected());
        Scene.Run("key E");
        Assert.False(Scene.Find(Scene.UI + "/Storage").activeSelf);
    }

    [Fact]
    public void KeysTheWheelAndClicksSelectAToolbarSlot()
    {
        Scene.Host();
        Scene.Run("key Alpha9");
        Assert.Equal(8, Selected());
        Scene.Run("scroll 1");
        // Scrolling wraps around: from 8, scrolling by 1 gives 0, and from 0 the steps -1, -1, +1
        // go 8, 7, 8.
        Assert.Equal(0, Selected());
        Scene.Run("scroll -1", "scroll -1", "scroll 1");
        Assert.Equal(8, Selected());
        Scene.Run($"click {Toolbar}3");
        Assert.Equal(2, Selected());
        Scene.Run($"hover {Toolbar}7");
        // Hovering highlights slot 6 only while the pointer is over it; leaving restores the
        // colour for an unselected slot.
        Assert.Equal(Slot(6).selected, Slot(6).image.color);
        Scene.Run($"leave {Toolbar}7");
        Assert.Equal(Slot(6).notSelected, Slot(6).image.color);

        // 18 is one past the last index, so the call only logs, and the selection stays at 2.
        Scene.Manager.ChangeSelectedSlot(18);
        Assert.Contains("Invalid slot index: 18", Scene.Log);
        Assert.Equal(2, Selected());
    }

    [Fact]
    public void AddStacksThenFillsEmptySlotsAndReturnsWhatDoesNotFit()
    {
        Scene.Host();
        // The starting 4 wood plus 100 is 104: slot 4 fills to 64, and the remaining 40 go to the
        // first empty slot, 5. Nothing is left over, so 0 is returned.
        Assert.Equal(0, Scene.Manager.Add(Asset("Wood"), 100));
        Assert.Equal(("Wood", 64), Content(4));
        Assert.Equal(("Wood", 40), Content(5));

        // Axes take one slot each. The empty slots 6 to 17 take 12 of them, so 8 are logged and
        // returned.
        Assert.Equal(8, Scene.Manager.Add(Asset("Axe"), 20));
        Assert.Contains("Inventory full, could not add 8 of Axe", Scene.Log);
        Assert.Equal(("Axe", 1), Content(17));
    }

    [Fact]
    public void ClicksPickUpPlaceStackAndSwapStacks()
    {
        Scene.Host();
        Scene.Manager.Add(Asset("Wood"), 100);
        // Picking up slot 4 takes all 64. Clicking slot 5, which holds 40 of the same item, leaves
        // 64 there and 40 in hand. An empty slot then takes all 40.
        Scene.Run("key E", $"click {Toolbar}5");
        Assert.Equal(("Wood", 64), Held);
        Scene.Run($"click {Toolbar}6");
        Assert.Equal(("Wood", 40), Held);
        Assert.Equal(("Wood", 64), Content(5));
        Scene.Run($"click {Toolbar}7");
        Assert.Null(Scene.Manager.heldItem);
        Assert.Equal(("Wood", 40), Content(6));

        // With an axe in hand, clicking slot 6 swaps it with the 40 wood already there.
        Scene.Run($"click {Toolbar}1", $"click {Toolbar}7");
        Assert.Equal(("Wood", 40), Held);
        Assert.Equal(("Axe", 1), Content(6));
    }

    [Fact]
    public void ARightClickSplitsOffHalf()
    {
        Scene.Host();
        // A right click on four wood picks up 2 and leaves 2 behind; the next click places the
        // held 2 in slot 5.
        Scene.Run($"click {Toolbar}5 right", $"click {Toolbar}6");
        Assert.Equal(("Wood", 2), Content(4));
        Assert.Equal(("Wood", 2), Content(5));

        // Half of a single axe is still the whole axe, so the slot ends up empty.
        Scene.Run($"click {Toolbar}1 right");
        Assert.Equal(("Axe", 1), Held);
        Assert.Equal((null, 0), Content(0));
    }

    [Fact]
    public void AShiftClickMovesAStackBetweenToolbarAndStorage()
    {
        Scene.Host();
        // A shift click moves a toolbar stack into the first storage slot, even while the storage
        // is closed.
        Scene.Run($"click {Toolbar}5 shift");
        Assert.Equal((null, 0), Content(4));
        Assert.Equal(("Wood", 4), Content(9));

        // From storage, the stack returns to index 4, the first empty toolbar slot after the four
        // axes.
        Scene.Run("key E", $"click {Storage}1 shift");
        Assert.Equal(("Wood", 4), Content(4));
        Assert.Equal((null, 0), Content(9));
    }

    [Fact]
    public void DraggingMovesAnItemToAnEmptySlotOnly()
    {
        Scene.Host();
        Scene.Run($"drag {Toolbar}5 {Toolbar}7");
        Assert.Equal((null, 0), Content(4));
        Assert.Equal(("Wood", 4), Content(6));
        // The moved stack's InventoryItem object moves with it under the target slot.
        Assert.NotNull(Scene.Find(Toolbar + "7/InventoryItem(Clone)"));

        // Dragging onto an occupied slot changes neither slot, and the axe slot keeps its single
        // child.
        Scene.Run($"drag {Toolbar}7 {Toolbar}1");
        Assert.Equal(("Wood", 4), Content(6));
        Assert.Equal(("Axe", 1), Content(0));
        Assert.Equal(1, Scene.Find(Toolbar + "1").transform.childCount);
    }

    [Fact]
    public void ClickingOrDraggingOntoTheBackgroundDropsItemsBesideThePlayer()
    {
        Scene.Host();
        // Seeding Unity's generator makes the drop positions repeatable.
        Random.InitState(2);
        // First, 2 wood split off by a right click are dropped by clicking the background. Then
        // the remaining 2 are dragged onto it. Each drop spawns its own DroppedItem.
        Scene.Run($"click {Toolbar}5 right", $"click {Scene.UI}/Background");
        Assert.Null(Scene.Manager.heldItem);
        Scene.Run($"drag {Toolbar}5 {Scene.UI}/Background");
        Assert.Equal((null, 0), Content(4));

        var dropped = Scene.Show().Where(line => line.StartsWith("DroppedItem(Clone)")).ToList();
        Assert.Equal(2, dropped.Count);
        Assert.All(dropped, line => Assert.Contains("sprite Wood", line));
        // The player is at the origin, so this bounds how far from the player a drop lands.
        Assert.True(((Vector2)Scene.Find("DroppedItem(Clone)").transform.position).magnitude <= 1.9f);
    }
}
