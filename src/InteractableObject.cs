/*
 * Tracks hit points on the server for a networked world object: Interact matches the tool code
 * against the object's allowed interactions, and a match removes one hit point and passes the new
 * total to the optional visual.
 */
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(NetworkObject))]
public class InteractableObject : NetworkBehaviour, IInteractable
{
    public ObjectSO.InteractionType InteractionType => ObjectSO.InteractionType.None;
    
    [Header("Config")]
    public ObjectSO objectData;
    public GameObject CollisionPart;

    [Header("Visuals")]
    [SerializeField] private InteractableVisual visual;

    private int currentHp;

    private void Start()
    {
        currentHp = objectData.maxHitPoints;
        // Minta visual untuk siapin gambar awal
        if (visual != null)
        {
            visual.Initialize(objectData);
        }
    }

    public void Interact(PlayerInteract player, string toolCode)
    {
        if (!IsServer) return; // Logic only server
                // Cek Tool & Interaction
        foreach (var type in objectData.possibleInteractions)
        {
            // Matching is a case-sensitive substring test, so a code like IronAxe counts for Chop
            // while Pickaxe does not; the first match returns, so one call removes at most one
            // point, and an empty code matches nothing.
            if (type == ObjectSO.InteractionType.Chop && toolCode.Contains("Axe"))
            {
                ApplyDamage(1); 
                return;
            }
            
            if (type == ObjectSO.InteractionType.Mine && toolCode.Contains("Pickaxe"))
            {
                ApplyDamage(1);
                return;
            }
        }
    }

    private void ApplyDamage(int amount)
    {
        currentHp -= amount;
        if (visual != null)
        {
            visual.UpdateVisual(currentHp, objectData.maxHitPoints);
        }
    }
}
