/*
 * UI object for one stack, parented to an InventorySlot or, while moving, to the canvas. A
 * left-button drag moves it until a slot or the background takes the drop, while click-to-hold
 * lets InventoryManager pin it to the cursor. Each click first selects its slot, then goes to the
 * manager's shift, left or right handlers, or places the held item onto this item's slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    [Header("UI")]
    public Image image;
    public Text quantityShow = null;

    [Header("Data")]
    public ItemSO item;
    public int quantity = 1;
     
    /// <summary>
    /// Where OnEndDrag puts the item back. A slot's OnDrop overwrites it with itself, and this
    /// works because the event system runs drop handlers before the end-drag handler.
    /// </summary>
    [HideInInspector] public Transform parentAfterDrag;
    [HideInInspector] public InventorySlot originSlot;

    private InventoryManager InventoryManager = null;
    private CanvasGroup canvasGroup;
    public bool IsHolding { get; private set; } = false;
     
    /// <summary>
    /// Raycast blocking is toggled through this CanvasGroup, so one is added when the prefab has
    /// none.
    /// </summary>
    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    private void Update()
    {
        if (IsHolding)
        {
            // While held, the item tracks the cursor every frame, since no drag events fire for
            // click-to-hold.
            transform.position = Input.mousePosition;
        }
    }

    /// <summary>
    /// Must run before the item receives clicks or drags, because those handlers use the manager
    /// stored here.
    /// </summary>
    public void InitialiseItem(ItemSO item, InventoryManager manager)
    {
        this.InventoryManager = manager;
        this.item = item;

        image = GetComponent<Image>();
        image.sprite = item.inventoryIcon;
    }

    public void RefreshCount()
    {
        if(quantityShow != null)
        {
            quantityShow.text = quantity.ToString();
            // A count of zero hides the label instead of showing 0.
            quantityShow.gameObject.SetActive(quantity > 0);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsHolding || eventData.button == PointerEventData.InputButton.Right) // Disable drag and drop if right clicked
        {
            return;
        }

        // Remembered so the drop target can clear the origin slot's data.
        InventoryManager.slotOfDraggedItem = GetComponentInParent<InventorySlot>();
        
        // Lets raycasts pass through the item so the slot or background under the cursor receives
        // OnDrop.
        canvasGroup.blocksRaycasts = false;

        parentAfterDrag = transform.parent;

        // Reparenting to the canvas keeps the item drawn above the slots and free of the slot's
        // layout while it moves.
        transform.SetParent(transform.GetComponentInParent<Canvas>().transform); 
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (IsHolding || eventData.button == PointerEventData.InputButton.Right)
        {
            return;
        }

        transform.position = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (IsHolding || eventData.button == PointerEventData.InputButton.Right)
        {
            return;
        }

        // Restores raycasts and returns to parentAfterDrag, which is the new slot if one accepted
        // the drop.
        canvasGroup.blocksRaycasts = true;
        transform.SetParent(parentAfterDrag);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Selects this item's slot first, so the manager's split and pick-up code finds the source
        // slot as its selected slot.
        InventoryManager.DeselectAllSlot();
        ChangeSlot();

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                InventoryManager.HandleShiftClick(this);
                return;               
            }
        }
        // Plain left clicks act only while the main inventory panel is active, but right clicks
        // below have no such check.
        if (eventData.button == PointerEventData.InputButton.Left && InventoryManager.mainParent.gameObject.activeSelf) // left click
        {
            if (InventoryManager.IsHolding()) // if holding item => place that
            {
                InventorySlot slot = transform.parent.GetComponent<InventorySlot>();
                InventoryManager.PlaceHeldItemInSlot(slot);
            }
            else // if not holding
            {
                InventoryManager.HandleLeftClick(this);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Right) // right click
        {
            if (InventoryManager.IsHolding()) // if holding item => place that
            {
                InventorySlot slot = transform.parent.GetComponent<InventorySlot>();
                InventoryManager.PlaceHeldItemInSlot(slot);
            }
            else // if not holding
            {
                InventoryManager.HandleRightClick(this);
            }
        }
    }

    /// <summary>
    /// Stops blocking raycasts so clicks pass through the held item to the slot beneath it.
    /// </summary>
    public void StartHold(InventorySlot origin = null)
    {
        originSlot = origin;
        IsHolding = true;
        canvasGroup.blocksRaycasts = false;      
    }

    public void StopHold()
    {
        IsHolding = false;
        canvasGroup.blocksRaycasts = true;
        originSlot = null;
    }

    /// <summary>
    /// Finds the parent slot's position in the manager's array and selects that index, or logs a
    /// warning and does nothing if any link is missing.
    /// </summary>
    public void ChangeSlot()
    {
        // Get slot
        InventorySlot currentSlot = transform.parent?.GetComponent<InventorySlot>();

        if (currentSlot == null)
        {
            Debug.LogWarning("InventoryItem's parent is not an InventorySlot!");
            return;
        }

        if (InventoryManager == null || InventoryManager.InventorySlots == null)
        {
            Debug.LogWarning("InventoryManager or InventorySlots is null!");
            return;
        }

        // Find item in inventory slots
        int slotIndex = System.Array.IndexOf(InventoryManager.InventorySlots, currentSlot);

        if (slotIndex < 0)
        {
            Debug.LogWarning("Slot not found in InventorySlots array!");
            return;
        }

        // Change slot
        InventoryManager.ChangeSelectedSlot(slotIndex);
    }
}
