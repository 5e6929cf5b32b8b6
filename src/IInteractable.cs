/*
 * Something in the world that a player can use a tool on. PlayerInteract finds it on the object in
 * the tile it points at and hands it the selected item's code, or "" for an empty hand.
 */
public interface IInteractable
{
    void Interact(PlayerInteract player, string toolCode);
}
