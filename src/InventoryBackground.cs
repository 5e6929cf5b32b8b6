/*
 * Handles drops and clicks that land on the inventory background instead of on a slot. A dragged
 * item dropped here, or a click while an item is held, is passed to the InventoryManager on the
 * assigned object, which drops it into the world.
 */
using UnityEngine;
using UnityEngine.EventSystems; 

public class InventoryBackground : MonoBehaviour, IPointerClickHandler, IDropHandler
{
    [Header("Inventory manager")]
    public GameObject InventoryManager = null;

    InventoryManager manager;

    public void Awake()
    {
        manager = InventoryManager.GetComponent<InventoryManager>();
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (manager != null)
        {
            InventoryItem inventoryItem = eventData.pointerDrag.GetComponent<InventoryItem>();
            manager.DropDraggedItem(inventoryItem);

        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (manager != null)
        {
            manager.DropHeldItem();
        }
    }
}
