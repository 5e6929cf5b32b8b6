/*
 * Moves the owning player's body from the keyboard axes and feeds the direction to both body-half
 * animators. Input is read and applied in FixedUpdate, while Update passes the latest values on,
 * so the animators show the input from the most recent physics step.
 */
using UnityEngine;
using Unity.Netcode;

public class PlayerMovement : NetworkBehaviour
{
    private PlayerController playerController;

    private Vector2 moveInput;
    private Vector2 lastMoveDirection = Vector2.zero;

    private void Awake()
    {
        playerController = GetComponent<PlayerController>();
    }

    private void Update()
    {
        UpdateAnimation();
    }

    void FixedUpdate()
    {
        UpdateMovement();
    }

    void UpdateMovement()
    {
        // Normalizing keeps diagonal moves as fast as straight ones: (1, 1) becomes about (0.71,
        // 0.71).
        moveInput = new Vector2(
            Input.GetAxisRaw("Horizontal"),
            Input.GetAxisRaw("Vertical")
        ).normalized;

        // After normalizing, input has length 0 or 1, so this keeps the last non-zero direction
        // for facing while idle.
        if (moveInput.sqrMagnitude > 0.01f)
            lastMoveDirection = moveInput;

        // Covers moveSpeed units per second, and MovePosition moves the body through the physics
        // system instead of setting the transform.
        Vector2 targetPos = playerController.rb.position + moveInput * playerController.runtimeStats.moveSpeed * Time.fixedDeltaTime;
        playerController.rb.MovePosition(targetPos);
    }

    /// <summary>
    /// Both animators receive identical parameters so the top and bottom halves stay in step.
    /// Magnitude is 0 when idle and 1 when moving.
    /// </summary>
    void UpdateAnimation()
    {
        Animator topAnimator = playerController.topPart;
        Animator bottomAnimator = playerController.bottomPart;

        topAnimator.SetFloat("Vertical", moveInput.y);
        bottomAnimator.SetFloat("Vertical", moveInput.y);

        topAnimator.SetFloat("Horizontal", moveInput.x);
        bottomAnimator.SetFloat("Horizontal", moveInput.x);

        topAnimator.SetFloat("Magnitude", moveInput.magnitude);
        bottomAnimator.SetFloat("Magnitude", moveInput.magnitude);

        topAnimator.SetFloat("LastVertical", lastMoveDirection.y);
        bottomAnimator.SetFloat("LastVertical", lastMoveDirection.y);

        topAnimator.SetFloat("LastHorizontal", lastMoveDirection.x);
        bottomAnimator.SetFloat("LastHorizontal", lastMoveDirection.x);
    }

}
