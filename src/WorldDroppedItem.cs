/*
 * A networked pickup whose item code and quantity are server-written network variables; each
 * instance draws its sprite from the code, and on the server a player object touching it receives
 * the item through its PlayerInventory, after which the pickup despawns.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

public class WorldDroppedItem : NetworkBehaviour
{
    public NetworkVariable<FixedString128Bytes> ItemCode = new NetworkVariable<FixedString128Bytes>();    
    public NetworkVariable<int> Quantity = new NetworkVariable<int>(0);

    private SpriteRenderer spriteRenderer;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        if (spriteRenderer == null)
        {
            spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        }
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();

        ItemCode.OnValueChanged += (oldVal, newVal) => UpdateSprite(newVal.ToString());
        // The direct call covers a code already set at spawn, and the handler covers later writes
        // such as Setup after Spawn.
        UpdateSprite(ItemCode.Value.ToString());
    }

    public void Setup(string itemCode, int quantity)
    {
        ItemCode.Value = itemCode;
        Quantity.Value = quantity;
    }

    private void UpdateSprite(string code)
    {
        var so = WorldObjectDB.Instance?.GetWorldObjectByCode(code);
        if (so != null && so.worldSprite != null)
        {
            spriteRenderer.sprite = so.worldSprite;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!IsServer) return;

        // The touching collider's own GameObject must carry both NetworkObject and
        // PlayerInventory; its OwnerClientId picks the receiving client.
        var netObj = collision.GetComponent<NetworkObject>();
        if (netObj == null) return;

        var playerInv = netObj.GetComponent<PlayerInventory>();
        if (playerInv == null) return;

        playerInv.AddItemClientRpc(ItemCode.Value.ToString(), Quantity.Value, netObj.OwnerClientId);

        NetworkObject.Despawn();
    }
}
