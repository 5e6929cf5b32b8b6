/*
 * One inventory cell. It records its contents in an InventorySlotData and shows its highlight
 * through its Image color. Pointer events select it, accept items dropped onto an empty cell,
 * place the manager's held item, and highlight on hover when nothing is moving. InventoryManager
 * hands itself over through Initialise, which has to happen before any pointer event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour, IDropHandler, IPointerClickHandler, IPointerMoveHandler, IPointerExitHandler
{
    /// <summary>
    /// The manager reads this to decide whether a slot is empty (itemData null) and how many it
    /// holds.
    /// </summary>
    public InventorySlotData slotData = new InventorySlotData();

    public Color selected;
    public Color notSelected;
    public Image image;

    private InventoryManager InventoryManager = null;

    /// <summary>
    /// A missing Image is fetched from this object, while an assigned one starts in the unselected
    /// color.
    /// </summary>
    private void Awake()
    {
        if (image == null)
        {
            image = GetComponent<Image>();
        }
        else
        {
            image.color = notSelected;
        }

        if(slotData == null)
        {
            slotData = new InventorySlotData();
        }
    }

    public void Initialise(InventoryManager inventoryManager)
    {
        this.InventoryManager = inventoryManager;
        
    }

    public void Select()
    {
        image.color = selected;
    }

    public void Deselect()
    {
        image.color = notSelected;
    }

    /// <summary>
    /// Accepts a drop only when the slot has no child objects, so an occupied slot ignores it and
    /// the item returns to where it came from. Otherwise it takes the item's data, has the item
    /// reparent here in OnEndDrag, and clears the origin slot's data.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if(transform.childCount == 0)
        {
            InventoryItem inventoryItem = eventData.pointerDrag.GetComponent<InventoryItem>();
            if (inventoryItem != null)
            {
                slotData.itemData = inventoryItem.item;
                slotData.quantity = inventoryItem.quantity;

                inventoryItem.parentAfterDrag = transform;

                // slotOfDraggedItem was set in the item's OnBeginDrag.
                InventoryManager.slotOfDraggedItem.slotData.itemData = null;
                InventoryManager.slotOfDraggedItem.slotData.quantity = 0;

                InventoryManager.slotOfDraggedItem = null;
            }
            else
            {
                Debug.LogWarning("Dropped object has no InventoryItem component!");
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Selects this slot first. If an item is held, it is placed here and the slot stays
        // selected; otherwise all highlights are cleared.
        int slotIndex = System.Array.IndexOf(InventoryManager.InventorySlots, this);
        InventoryManager.ChangeSelectedSlot(slotIndex);

        if (eventData.button == PointerEventData.InputButton.Right ||
            eventData.button == PointerEventData.InputButton.Left)
        {
            if (InventoryManager.heldItem != null)
            {
                InventoryManager.PlaceHeldItemInSlot(this);
                return;
            }
        }
        InventoryManager.DeselectAllSlot();
    }

    /// <summary>
    /// The hover highlight is suppressed while dragging or holding.
    /// </summary>
    public void OnPointerMove(PointerEventData eventData)
    {
        if (InventoryManager.slotOfDraggedItem != null || InventoryManager.IsHolding())
        {
            return;
        }
        Select();
    }

    /// <summary>
    /// Selection and hover share the image color, so leaving clears the highlight even of the
    /// selected slot.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        Deselect();
    }


   /// <summary>
   /// Destroys every child object, so any item object still parented here goes too.
   /// </summary>
   public void ClearSlot()
    {
        slotData.itemData = null;
        slotData.quantity = 0;

        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The argument is only checked for null. The slot clears itself when its data count is 0 or
    /// less and reports whether it did.
    /// </summary>
    public bool TryClearItem(InventoryItem item)
    {
        if (item == null)
        {
            return false;
        }

        if(slotData.quantity <= 0)
        {
            ClearSlot();
            return true;
        } 

        return false;
    }
}

/// <summary>
/// Plain data for one slot, where a null itemData marks it as empty.
/// </summary>
public class InventorySlotData
{
    public ItemSO itemData;
    public int quantity;
}
