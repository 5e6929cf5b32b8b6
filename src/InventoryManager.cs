/*
 * Owns the slot array and the single item held on the cursor, and carries out the moves requested
 * by item, slot and background events. It keeps two views of each slot in step: the
 * InventorySlotData on the slot and the InventoryItem object parented under it. Picking up puts a
 * new copy on the canvas in heldItem, which PlaceHeldItemInSlot later puts down, stacks or swaps.
 * Number keys and the scroll wheel change selectedSlot each frame, and drops reach the server
 * through the PlayerInventory given to SetPlayerInventory.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour
{
    public Transform mainParent;
    public Transform toolbarParent;

    [HideInInspector] public Transform playerTransform; // Assigned when using the inventory from the network
    
    /// <summary>
    /// Slots in selection order. Number keys and scrolling index into this array, and Awake hands
    /// each slot this manager.
    /// </summary>
    public InventorySlot[] InventorySlots = null;
    public GameObject Prefab = null;

    /// <summary>
    /// Stays -1 until the first ChangeSelectedSlot call, and GetSelectedItem indexes the array with
    /// it directly.
    /// </summary>
    int selectedSlot = -1;

    public ItemSO item1;
    public ItemSO item2;
     
    /// <summary>
    /// The item currently stuck to the cursor, or null, and IsHolding tests only this field.
    /// </summary>
    [HideInInspector] public InventoryItem heldItem = null;
    /// <summary>
    /// Set by an item when its drag begins and cleared by a slot that accepts the drop.
    /// </summary>
    [HideInInspector] public InventorySlot slotOfDraggedItem = null;

    /// <summary>
    /// Width and height in pixels given to an item picked up onto the canvas.
    /// </summary>
    public const int heldItemResolution = 96;

    private PlayerInventory playerInventory;



    /// <summary>
    /// Runs before Start, so every slot knows its manager before the starting items are added.
    /// </summary>
    private void Awake()
    {
        foreach (InventorySlot inventorySlot in InventorySlots)
        {
            inventorySlot.Initialise(this);
        }
    }

    /// <summary>
    /// Adds four of each starting item, stacking as far as maxStack allows, then highlights the
    /// first slot.
    /// </summary>
    private void Start()
    {
        Add(item1, 1);
        Add(item1, 1);
        Add(item1, 1);
        Add(item1, 1);
        Add(item2, 1);
        Add(item2, 1);
        Add(item2, 1);
        Add(item2, 1);

        ChangeSelectedSlot(0);
    }


    private void Update()
    {
        // Polls the keys and scroll wheel every frame.
        ChangeSlot();
    }

    /// <summary>
    /// Until this runs, the drop methods only log and still destroy the item locally. The root
    /// transform supplies the drop position.
    /// </summary>
    public void SetPlayerInventory(PlayerInventory playerInventory)
    {
        this.playerInventory = playerInventory;
        
        // Get root Transform (ClientRoot > PlayerPrefab)
        playerTransform = transform.root;
    }

    public bool IsHolding()
    {
        return heldItem != null;
    }

    public void DeselectAllSlot()
    {
        foreach(InventorySlot slot in InventorySlots)
        {
            slot.Deselect();
        }
    }

    /// <summary>
    /// An empty array or an out-of-range index leaves the selection as it was. Otherwise only the
    /// new slot is highlighted.
    /// </summary>
    public void ChangeSelectedSlot(int newValue)
    {
        if (InventorySlots == null || InventorySlots.Length == 0)
        {
            return;
        }

        if (newValue < 0 || newValue >= InventorySlots.Length)
        {
            Debug.LogWarning($"Invalid slot index: {newValue}");
            return;
        }

        DeselectAllSlot();

        // Change slot
        InventorySlots[newValue].Select();
        selectedSlot = newValue;
    }
     
    /// <summary>
    /// Fills slots in two passes and returns how many did not fit, 0 when all were placed. With
    /// maxStack 10, a slot holding 7 takes 3 of 5, then the other 2 start a new stack in the first
    /// empty slot.
    /// </summary>
    public int Add(ItemSO item, int quantity)
    {
        int remainingQuantity = quantity;

        // TRY STACK ITEM
        foreach (InventorySlot slot in InventorySlots)
        {
            InventoryItem itemInSlot = slot.GetComponentInChildren<InventoryItem>();

            // The stacking pass reads the item objects, while the empty-slot pass below reads
            // slotData, so the two must agree for a slot to be counted once.
            if (itemInSlot != null && itemInSlot.item.objectID == item.objectID)
            {
                int space = itemInSlot.item.maxStack - itemInSlot.quantity;
                if (space > 0)
                {
                    int toAdd = Mathf.Min(space, remainingQuantity);
                    slot.slotData.quantity += toAdd;
                    itemInSlot.quantity += toAdd;
                    itemInSlot.RefreshCount();
                    remainingQuantity -= toAdd;

                    if (remainingQuantity <= 0)
                    {
                        return 0;
                    }
                }
            }
        }

        // TRY ADD NEW SLOT
        foreach (InventorySlot slot in InventorySlots)
        {
            if (slot.slotData.itemData == null)
            {
                // A large quantity is spread over as many empty slots as needed, as full stacks.
                int toAdd = Mathf.Min(item.maxStack, remainingQuantity);

                slot.slotData.itemData = item;
                slot.slotData.quantity = toAdd;

                Spawn(item, slot);

                // Spawn creates the item with its default quantity, so the real count is written
                // afterwards.
                InventoryItem newItem = slot.GetComponentInChildren<InventoryItem>();

                if (newItem != null)
                {
                    newItem.quantity = toAdd;
                    newItem.RefreshCount();
                }

                remainingQuantity -= toAdd;

                if (remainingQuantity <= 0)
                {
                    return 0;
                }
            }
        }

        Debug.LogWarning($"Inventory full, could not add {remainingQuantity} of {item.objectName}");

        // A nonzero result means the inventory is full, and the leftover is not placed anywhere.
        return remainingQuantity;
    }

    /// <summary>
    /// Moves a stack between the toolbar and the main panel. It merges into matching stacks there
    /// first, then moves the clicked object itself into the first empty slot, and leaves any
    /// remainder behind. With maxStack 10, clicking 8 when the other side holds 6 merges 4 and
    /// moves the object with the other 4.
    /// </summary>
    public void HandleShiftClick(InventoryItem clickedItem)
    {
        if (clickedItem == null)
        {
            return;
        }

        // The clicked item's grandparent shows which panel it is in, and anything not under the
        // toolbar is sent to the toolbar.
        Transform targetInventory = clickedItem.transform.parent.parent == toolbarParent ? mainParent : toolbarParent;
        InventorySlot currentSlot = clickedItem.transform.parent.GetComponent<InventorySlot>();

        int amountToMove = clickedItem.quantity;

        // Stack item in other inventory
        foreach (Transform child in targetInventory)
        {
            // Expects every child of the target panel to carry an InventorySlot.
            InventorySlot slot = child.GetComponent<InventorySlot>();
            InventoryItem existingItem = slot.GetComponentInChildren<InventoryItem>();

            if (existingItem != null && existingItem.item.objectID == clickedItem.item.objectID)
            {
                int space = existingItem.item.maxStack - existingItem.quantity;
                if (space > 0)
                {
                    int toAdd = Mathf.Min(space, amountToMove);
                    slot.slotData.quantity += toAdd;
                    existingItem.quantity += toAdd;
                    existingItem.RefreshCount();

                    amountToMove -= toAdd;

                    if (amountToMove <= 0)
                    {
                        break;
                    }
                }
            }
        }

        // Create item
        if (amountToMove > 0)
        {
            foreach (Transform child in targetInventory)
            {
                InventorySlot slot = child.GetComponent<InventorySlot>();

                if (slot.slotData.itemData == null)
                {
                    slot.slotData.itemData = clickedItem.item;
                    slot.slotData.quantity = amountToMove;

                    // Reparenting before ClearSlot below keeps the moved object from being
                    // destroyed with the old slot's children.
                    clickedItem.transform.SetParent(slot.transform);
                    clickedItem.transform.localPosition = Vector3.zero;

                    clickedItem.quantity = amountToMove;
                    clickedItem.RefreshCount();

                    amountToMove = 0;
                    break;
                }
            }
        }

        // Clear slot
        if (amountToMove <= 0)
        {
            // When everything has moved, the old slot is emptied. If the whole stack merged, this
            // also destroys the clicked object.
            currentSlot.ClearSlot();
        }
        else
        {
            // There was no room for the rest, so the remainder stays in the original slot.
            currentSlot.slotData.quantity = amountToMove;
            clickedItem.quantity = amountToMove;
            clickedItem.RefreshCount();
        }
    }

    /// <summary>
    /// Picks up half a stack onto the cursor. The split is quantity / 2 rounded down, or 1 for a
    /// single item: a stack of 7 leaves 4 and holds 3, while a stack of 1 holds 1 and empties the
    /// slot.
    /// </summary>
    public void HandleRightClick(InventoryItem sourceItem)
    {
        if (sourceItem == null)
        {
            return;
        }

        if(IsHolding())
        {
            return;
        }
            
        InventorySlot sourceSlot = sourceItem.transform.parent.GetComponent<InventorySlot>();

        if (sourceSlot == null)
        {
            return;
        }

        ItemSO itemData = sourceItem.item;

        int splitAmount = sourceItem.quantity > 1 ? sourceItem.quantity / 2 : 1;

        sourceSlot.slotData.quantity -= splitAmount;
        sourceItem.quantity -= splitAmount;

        // Clear inventory slot
        if (sourceSlot.slotData.quantity <= 0)
        {
            // An emptied source loses both its data and its object.
            sourceSlot.slotData.itemData = null;
            sourceSlot.slotData.quantity = 0;
            Destroy(sourceItem.gameObject);
        }
        else
        {
            sourceSlot.slotData.itemData = itemData;
            sourceSlot.slotData.quantity = sourceItem.quantity;
            sourceItem.RefreshCount();
        }

        // Hold split items
        Canvas canvas = sourceSlot.GetComponentInParent<Canvas>();
        // The held half is a new object on the canvas, not part of the slot, so it draws above the
        // panels.
        GameObject newHeldObj = Instantiate(Prefab, canvas.transform);

        RectTransform rt = newHeldObj.GetComponent<RectTransform>();

        rt.sizeDelta = new Vector2(heldItemResolution, heldItemResolution);

        InventoryItem newItem = newHeldObj.GetComponent<InventoryItem>();
        newItem.InitialiseItem(itemData, this);
        newItem.quantity = splitAmount;
        newItem.RefreshCount();

        Vector2 localPos;
        // Converts the mouse's screen position into the canvas's local space so the new item
        // appears under the cursor.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out localPos);
        rt.localPosition = localPos;
       
        // Remembers the source slot and stops the item blocking raycasts, so the next click
        // reaches the slot beneath it.
        newItem.StartHold(sourceSlot);
        heldItem = newItem;

        // Clear inventory slot if remain item is empty
       

        if (selectedSlot >= 0 && selectedSlot < InventorySlots.Length)
        {
            // The click handler selected the clicked item's slot first, so this normally clears
            // the source slot once its data count reaches 0.
            InventorySlots[selectedSlot].TryClearItem(heldItem);
        }

    }

    /// <summary>
    /// Picks up the whole stack. The slot's object is destroyed, and a fresh copy with the same
    /// item and count is created on the canvas and held.
    /// </summary>
    public void HandleLeftClick(InventoryItem sourceItem) 
    {
            if (sourceItem == null)
        {
            return;
        }

        if (IsHolding())
        {
            return;
        }

        InventorySlot sourceSlot = sourceItem.transform.parent.GetComponent<InventorySlot>();

        if (sourceSlot == null)
        {
            return;
        }

        ItemSO itemData = sourceItem.item;

        int splitAmount = sourceItem.quantity;

        // This brings the data count to 0 when it matched the object but leaves itemData set. The
        // TryClearItem call at the end is what marks the slot empty for Add and shift-click.
        sourceSlot.slotData.quantity -= splitAmount;
        sourceItem.quantity -= splitAmount;

        Destroy(sourceItem.gameObject);

        // Hold whole stack
        Canvas canvas = sourceSlot.GetComponentInParent<Canvas>();
        GameObject newHeldObj = Instantiate(Prefab, canvas.transform);

        RectTransform rt = newHeldObj.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(heldItemResolution, heldItemResolution);

        InventoryItem newItem = newHeldObj.GetComponent<InventoryItem>();
        newItem.InitialiseItem(itemData, this);
        newItem.quantity = splitAmount;
        newItem.RefreshCount();

        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out localPos);
        rt.localPosition = localPos;

        newItem.StartHold(sourceSlot);
        heldItem = newItem;

        // Clear inventory slot
       
        if (selectedSlot >= 0 && selectedSlot < InventorySlots.Length)
        {

            InventorySlots[selectedSlot].TryClearItem(heldItem);
        }
    }

    /// <summary>
    /// Puts the held item down on a slot. It goes into an empty slot, onto a stack whose item ID
    /// matches, or swaps with a different occupant, which then becomes held.
    /// </summary>
    public void PlaceHeldItemInSlot(InventorySlot slot)
    {
        if (!IsHolding() || slot == null)
        {
            return;
        }

        InventoryItem dragged = heldItem;
        InventoryItem target = slot.GetComponentInChildren<InventoryItem>();

        // Slot is empty => add item
        if (target == null)
        {
            slot.slotData.itemData = dragged.item;
            slot.slotData.quantity = dragged.quantity;

            dragged.transform.SetParent(slot.transform);
            dragged.transform.localPosition = Vector3.zero;
            dragged.StopHold();
            heldItem = null;
        }
        else
        {
            // Stack item if slot is same
            if (target.item.objectID == dragged.item.objectID)
            {
                // Only as much as fits moves, and the rest stays held. With maxStack 10, a target
                // of 8 and a held 5 end as 10 and 3 still held, while a full target takes nothing.
                int spaceInSlot = target.item.maxStack - target.quantity;
                int toAdd = Mathf.Min(spaceInSlot, dragged.quantity);

                target.quantity += toAdd;
                target.RefreshCount();

                slot.slotData.quantity += toAdd;
                dragged.quantity -= toAdd;

                if (dragged.quantity <= 0)
                {
                    // Once fully merged, the held object is destroyed and the cursor is free.
                    Destroy(dragged.gameObject);
                    heldItem = null;
                }
                else
                {
                    dragged.RefreshCount();
                }
            }
            else
            {
                // Swap: the occupant is lifted to the canvas under the mouse and held, while the
                // held item takes its place.
                InventoryItem heldToReplace = target;

                // Swap item if slot is different
                if (target.item.objectID != dragged.item.objectID)
                {
                    heldToReplace = target;

                    if (heldToReplace != null)
                    {
                        Canvas canvas = slot.GetComponentInParent<Canvas>();
                        heldToReplace.transform.SetParent(canvas.transform);
                        heldToReplace.StartHold(slot);

                        Vector2 localPos;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out localPos);
                        heldToReplace.GetComponent<RectTransform>().localPosition = localPos;
                    }

                    slot.slotData.itemData = dragged.item;
                    slot.slotData.quantity = dragged.quantity;

                    dragged.transform.SetParent(slot.transform);
                    dragged.transform.localPosition = Vector3.zero;
                    dragged.StopHold();
                    heldItem = heldToReplace;
                }

                slot.slotData.itemData = dragged.item;
                slot.slotData.quantity = dragged.quantity;

                dragged.transform.SetParent(slot.transform);
                dragged.transform.localPosition = Vector3.zero;
                dragged.StopHold();
                heldItem = heldToReplace;
            }
        }
    }

    /// <summary>
    /// Creates an item object as a child of the slot. Callers set the quantity and the slot data.
    /// </summary>
    void Spawn(ItemSO item, InventorySlot slot)
    {
        GameObject itemObject = Instantiate(Prefab, slot.transform);
        InventoryItem inventoryItem = itemObject.GetComponent<InventoryItem>();
        inventoryItem.InitialiseItem(item, this);
    }

    /// <summary>
    /// Number keys 1–9 pick indexes 0–8, and the wheel steps one slot up or down and wraps between
    /// 0 and 8. For example, scrolling up from 8 goes to 0, and scrolling down from the initial -1
    /// goes to 8.
    /// </summary>
    public void ChangeSlot()
    {
        // Choose a slot by pressing keyboard (1, 2, 3, 4, 5 ...)
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            ChangeSelectedSlot(0);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            ChangeSelectedSlot(1);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            ChangeSelectedSlot(2);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            ChangeSelectedSlot(3);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            ChangeSelectedSlot(4);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            ChangeSelectedSlot(5);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            ChangeSelectedSlot(6);
        }  
        else if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            ChangeSelectedSlot(7);
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            ChangeSelectedSlot(8);
        }

        // Switch slot by mouseScroll (+1 up, -1 down)
        float mouseScroll = Input.mouseScrollDelta.y;

        // Only when the player scrolls
        if (mouseScroll != 0)
        {
            int newSlotIndex = selectedSlot + (mouseScroll > 0 ? 1 : -1);

            // Slot cycle
            if (newSlotIndex > 8)
            {
                newSlotIndex = 0;
            }
            else if (newSlotIndex < 0)
            {
                newSlotIndex = 8;
            }

            // ChangeSelectedSlot rejects indexes past the array's end, so with fewer than 9 slots
            // some keys and wraps do nothing.
            ChangeSelectedSlot(newSlotIndex);
        }
    }

    /// <summary>
    /// Returns the selected slot's data, not its UI object.
    /// </summary>
    public InventorySlotData GetSelectedItem()
    {
        InventorySlot slot = InventorySlots[selectedSlot];

        return slot.slotData;
    }

    /// <summary>
    /// Asks the server to spawn the held stack at the player's position when this client owns the
    /// player, then removes the held object locally either way.
    /// </summary>
    public void DropHeldItem()
    {
        if (!IsHolding())
            return;

        string itemID = heldItem.item.objectID;
        int amount = heldItem.quantity;
       
        if (playerInventory != null && playerInventory.IsOwner)
        {
            playerInventory.DropItemServerRpc(itemID, amount, playerTransform.position);
        }
        else
        {
            Debug.Log("Inventory is null or not owner");
        }

        Destroy(heldItem.gameObject);
        heldItem = null;
    }

    /// <summary>
    /// Runs when a drag ends over the background. It sends the same drop request, empties the slot
    /// the drag started from, and destroys the dragged object.
    /// </summary>
    public void DropDraggedItem(InventoryItem inventoryItem)
    {
        string itemID = inventoryItem.item.objectID;
        int amount = inventoryItem.quantity;

        if (playerInventory != null && playerInventory.IsOwner)
        {
            playerInventory.DropItemServerRpc(itemID, amount, playerTransform.position);
        }
        else
        {
            Debug.Log("Inventory is null or not owner");
        }

        if(slotOfDraggedItem != null)
        {
            slotOfDraggedItem.slotData.itemData = null;
            slotOfDraggedItem.slotData.quantity = 0;
        }

        Destroy(inventoryItem.gameObject);
    }
}
