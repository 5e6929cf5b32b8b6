/*
 * Turns the owning player's left click into a networked interaction: the target collider comes
 * from the InteractionEngine on the same object, the selected inventory item's objectID is sent as
 * the tool code, the server resolves the object and calls its IInteractable.Interact, and the same
 * code drives a tool animation that locks PlayerMovement until the clip ends.
 */
using Unity.Netcode;
using UnityEngine;

public class PlayerInteract : NetworkBehaviour
{
    [Header("Interaction")]
    public LayerMask interactableMask;

    private PlayerInventory playerInventory;
    private InteractionEngine interactionZone;

    private void Awake()
    {
        playerInventory = GetComponent<PlayerInventory>();
        interactionZone = GetComponent<InteractionEngine>(); 
    }

    void Update()
    {
        if (!IsOwner) return;

        // Interact
        if (Input.GetMouseButtonDown(0))
        {
            TryInteract();
        }        
    }

    void TryInteract()
    {
        if (interactionZone == null) return;

        Collider2D interactable = interactionZone.GetInteractable();
        if (interactable != null && interactable.TryGetComponent<IInteractable>(out var target))
        {
            var selectedItem = playerInventory.InventoryManager?.GetSelectedItem();
            // An empty slot or a missing InventoryManager sends an empty string as the tool code.
            InteractServerRpc(interactable.GetComponent<NetworkObject>(), selectedItem?.itemData?.objectID ?? "");
            PlayInteractAnimationClientRpc(selectedItem?.itemData?.objectID ?? "");
        }
    }

    [ServerRpc]
    private void InteractServerRpc(NetworkObjectReference objRef, string toolCode)
    {
        if (!NetworkManager.IsListening) return;

        // If the referenced object no longer exists on the server, TryGet fails and the request is
        // dropped; this player is passed on so the target knows who acted.
        if (objRef.TryGet(out NetworkObject netObj))
        {
            if (netObj.TryGetComponent<IInteractable>(out var interactable))
            {
                interactable.Interact(this, toolCode);
            }
        }
    }

    [ClientRpc]
    private void PlayInteractAnimationClientRpc(string toolCode)
    {
        if (!NetworkManager.IsListening) return;

        PlayAnimation(toolCode);
    }

    private void PlayAnimation(string toolCode)
    {
        PlayerController playerController = GetComponent<PlayerController>();
        if (playerController == null) return;

        // An empty tool code only logs and leaves movement and animators untouched; otherwise
        // movement is locked and both body Animators get the aim direction before the UseTool
        // trigger.
        if(!string.IsNullOrEmpty(toolCode))
        {
            ToggleMovement(false);
            playerController.bottomPart.SetFloat("MouseVertical", interactionZone.GetDirection().y);
            playerController.bottomPart.SetFloat("MouseHorizontal", interactionZone.GetDirection().x);

            playerController.topPart.SetFloat("MouseVertical", interactionZone.GetDirection().y);
            playerController.topPart.SetFloat("MouseHorizontal", interactionZone.GetDirection().x);
        
            playerController.topPart.SetTrigger("UseTool");
            playerController.bottomPart.SetTrigger("UseTool");

            StartCoroutine(UnlockAfterAnim(playerController, playerController.topPart));
        }else{
            Debug.Log("Empty");
        }
    }

    private System.Collections.IEnumerator UnlockAfterAnim(PlayerController playerController, Animator animator)
    {
        // Waits one frame so the Animator has processed the UseTool trigger before the layer 0
        // state length is read as the lock duration.
        yield return null;

        AnimatorStateInfo animState = animator.GetCurrentAnimatorStateInfo(0);
        float clipDuration = animState.length;
        yield return new WaitForSeconds(clipDuration);

        ToggleMovement(true);
    }

    private void ToggleMovement(bool isOpen)
    {
        PlayerMovement playerMovement = GetComponent<PlayerMovement>();
        if (playerMovement != null)
        {
            // PlayerInventory.ToggleInventory writes this same enabled flag.
            playerMovement.enabled = isOpen;
        }
    }
}
