using UnityEngine;

[CreateAssetMenu(fileName = "Player", menuName = "Entities/Player")]
public class EntityCore : ScriptableObject
{
    public float moveSpeed = 6;
    public float stamina = 100;
    public float maxHealth = 100;

    // Distance in which player can interact to anything
    public float interactionRange = 2f;
    public float collectRange = 3f;
}
