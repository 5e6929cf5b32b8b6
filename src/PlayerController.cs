/*
 * Sets up a networked player. It copies the base stats for runtime use, gives the owning client
 * its own follow camera, and turns off the inventory, movement and interaction components on
 * copies this client does not own. PlayerMovement reads runtimeStats and rb from here.
 */
using Unity.Cinemachine;
using Unity.Netcode;
using UnityEngine;

[RequireComponent(typeof(PlayerInventory))]
[RequireComponent (typeof(PlayerMovement))]
[RequireComponent(typeof(PlayerInteract))]
public class PlayerController : NetworkBehaviour
{
    [Header("Base stat")]
    public EntityCore baseStats;

    [HideInInspector] public EntityCore runtimeStats;

    [Header("Top part animator")]
    public Animator topPart;
    [Header("Bottom part animator")]
    public Animator bottomPart;
    [Header("Rigid body 2D")]
    public Rigidbody2D rb;

    [Header("Camera")]
    public GameObject playerCameraPrefab;


    private GameObject playerCameraInstance;

    #region Unity

    private void Awake()
    {
        // Copied so runtime stat changes do not alter the shared baseStats object.
        runtimeStats = Instantiate(baseStats);

        // Replaces any Rigidbody2D assigned in the inspector with the one on this object.
        rb = GetComponent<Rigidbody2D>();
    }

    public override void OnNetworkSpawn()
    {
        // Only the owner gets a camera, so each client views just its own player.
        if (IsOwner)
        {
            playerCameraInstance = Instantiate(playerCameraPrefab);

            CinemachineCamera vcam = playerCameraInstance.GetComponentInChildren<CinemachineCamera>();
            if (vcam != null)
            {
                vcam.Follow = transform;
                vcam.LookAt = transform;
            }

            // Parented to the player so it is destroyed along with it.
            playerCameraInstance.transform.SetParent(transform);
        }
    }
    
    private void Start()
    {
        // Copies this client does not own must not read its keyboard and mouse.
        if (!IsOwner)
        {
            GetComponent<PlayerInventory>().enabled = false;
            GetComponent<PlayerMovement>().enabled = false;
            GetComponent<PlayerInteract>().enabled = false;
        }
    }

    #endregion
}
