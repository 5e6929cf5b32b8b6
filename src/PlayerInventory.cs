/*
 * Gives the owning player an inventory UI and moves items over the network: the owner instantiates
 * the UI and links its InventoryManager, picked-up items arrive through a client RPC filtered to
 * one client, the server spawns drops as WorldDroppedItem objects, and E toggles the storage panel
 * while freezing movement.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerInventory : NetworkBehaviour
{
    [Header("Prefabs & Components")]
    public GameObject InventoryUI;
    public GameObject WorldDroppedItemPrefab;

    // Runtime references
    private GameObject inventoryCanvasInstance;
    private GameObject inventoryMainUI;
    private bool isInventoryOpen = false;
    public InventoryManager InventoryManager { get; set; }

    public override void OnNetworkSpawn()
    {
        // Non-owners build no UI, so InventoryManager stays null on their copies of this player.
        if (!IsOwner) return;

        if (InventoryUI != null)
        {
            inventoryCanvasInstance = Instantiate(InventoryUI, transform);
            inventoryMainUI = inventoryCanvasInstance.transform.Find("Storage")?.gameObject;
            this.InventoryManager = inventoryCanvasInstance.GetComponentInChildren<InventoryManager>();

            if (this.InventoryManager == null)
                Debug.LogError("InventoryManager not found in instantiated UI prefab!");
        }

        if (this.InventoryManager != null)
            this.InventoryManager.SetPlayerInventory(this);
    }

    void Update()
    {
        if (!IsOwner) return;

        if(Input.GetKeyDown(KeyCode.E))
        {
            ToggleInventory();
        }
    }

    [ClientRpc]
    public void AddItemClientRpc(string itemCode, int quantity, ulong targetClientId, ClientRpcParams clientRpcParams = default)
    {
        if (!NetworkManager.IsListening) return;

        // The RPC reaches every client unless params narrow it; only the client whose id matches
        // adds the item, and codes that are not items cast to null and are skipped.
        if (NetworkManager.LocalClientId != targetClientId) return;

        ItemSO itemSO = WorldObjectDB.Instance?.GetWorldObjectByCode(itemCode) as ItemSO;
        if (itemSO != null)
            InventoryManager?.Add(itemSO, quantity);
    }   

    [ServerRpc]
    public void DropItemServerRpc(string itemCode, int quantity, Vector3 position)
    {
        if (!NetworkManager.IsListening) return;

        float radius = 1.9f;
        Vector2 randomOffset = Random.insideUnitCircle * radius;
        
        position = position + (Vector3)randomOffset;
        // E.g. position (5, 3, 2) with offset (0.5, -1) becomes (5.5, 2, 0).
        position.z = 0f; // 2D

        GameObject dropped = Instantiate(WorldDroppedItemPrefab, position, Quaternion.identity);
        var ditem = dropped.GetComponent<WorldDroppedItem>();
        var networkobj = dropped.GetComponent<NetworkObject>();

        // Setup runs after Spawn, so the item's sprite is set through WorldDroppedItem's ItemCode
        // change handling.
        networkobj.Spawn();
        ditem.Setup(itemCode, quantity);
    }

    void ToggleInventory()
    {
        if (inventoryMainUI == null)
        {
            return;
        }

        isInventoryOpen = !isInventoryOpen;
        inventoryMainUI.SetActive(isInventoryOpen);

        this.InventoryManager.DeselectAllSlot();
        
        PlayerMovement playerMovement = GetComponent<PlayerMovement>(); 
        if (playerMovement != null)
        {
            playerMovement.enabled = !isInventoryOpen;
        }
    }
}
