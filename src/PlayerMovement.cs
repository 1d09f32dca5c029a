/*
 * Moves a CharacterController from input and gravity, and keeps the crouch and jump animation and
 * the collider height in step with a move state. Update reads input into direction and
 * verticalVelocity and updates the state and the animator, while FixedUpdate applies the motion
 * only after one of the two toggle events has set movementInputEnabled to true. actualSpeed is the
 * speed in use: it follows crouching and the water event, while speed and originalSpeed hold the
 * values it returns to.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public float speed = 5f;
    public float jumpSpeed = 3f;
    public float crouchSpeed = 2f;
    public Animator animator;

    private Vector3 direction = Vector3.zero;
    private float actualSpeed = 5f;

    private CharacterController characterController;
    private float verticalVelocity;
    private PlayerMoveState playerMoveState = PlayerMoveState.Instance;

    private float normalHeight = 2f;
    private float crouchHeight = 1.5f;

    private float originalSpeed;
    private OptionsModel optionsModel;

    /// <summary>
    /// False until a toggle event sends true, so the player cannot move before then.
    /// </summary>
    bool movementInputEnabled;

    // Use this for initialization
    void Start()
    {
        characterController = GetComponent<CharacterController>();
        animator = GetComponent<Animator>();
        optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
        actualSpeed = speed;
        originalSpeed = speed;
        normalHeight = characterController.height;
        crouchHeight = normalHeight * 0.75f;
        EventManager.StartListening("playerTogglePlayerMovement", OnPlayerMovementToggle);
        EventManager.StartListening("WaterPuzzlePLAYER_IN_WATER", OnToggleWaterMovementSpeed);
        EventManager.StartListening("playerTogglePlayerControls", TogglePlayerControls);
    }

    private void OnDestroy()
    {
        EventManager.StopListening("playerTogglePlayerMovement", OnPlayerMovementToggle);
        EventManager.StopListening("WaterPuzzlePLAYER_IN_WATER", OnToggleWaterMovementSpeed);
        EventManager.StopListening("playerTogglePlayerControls", TogglePlayerControls);
    }

    private void TogglePlayerControls(object[] value)
    {
        movementInputEnabled = (bool)value[0]; ;
    }

    private void OnPlayerMovementToggle(object[] arg0)
    {
        movementInputEnabled = (bool)arg0[0];
    }

    //This method is due to the way the gravity is written and it messes up with it when you fall on water
    //It makes you jump instead of falling slowly
    private void OnToggleWaterMovementSpeed(object[] arg0)
    {
        // arg0 holds a player ID and an in-water flag; only the local Photon player reacts.
        if ((int)arg0[0] != PhotonNetwork.player.ID)
        {
            return;
        }
        if ((bool)arg0[1])
        {
            // Entering water sets both fields to 2 even while crouched; leaving restores the speed
            // captured at Start.
            speed = 2f;
            actualSpeed = 2f;
        }
        else
        {
            speed = originalSpeed;
            actualSpeed = originalSpeed;
        }
    }

    // Update is called once per frame
    void Update()
    {
        DetectMovement();
        DetectJump();
        DetectCrouch();
        ChangeState();
        UpdateAnimation();
    }

    void FixedUpdate()
    {
        if (!movementInputEnabled)
        {
            return;
        }
        UpdateMovement();
    }

    void DetectMovement()
    {
        direction = transform.rotation * new Vector3(TeamUtility.IO.InputManager.GetAxis("Horizontal", TeamUtility.IO.PlayerID.One), 0, TeamUtility.IO.InputManager.GetAxis("Vertical", TeamUtility.IO.PlayerID.One));
        //Movement when pressing two axis is faster
        if (direction.magnitude > 1)
        {
            // Example: both axes at 1 give a length of about 1.414, which is cut to 1 here, so
            // diagonal speed matches straight speed.
            direction = direction.normalized;
        }
    }

    void DetectJump()
    {
        // GetButton is true while the button is held, so holding jump resets verticalVelocity to
        // jumpSpeed on each grounded frame.
        if (characterController.isGrounded && TeamUtility.IO.InputManager.GetButton("Jump", TeamUtility.IO.PlayerID.One))
        {
            verticalVelocity = jumpSpeed;
        }
    }

    void DetectCrouch()
    {
        if (TeamUtility.IO.InputManager.GetButtonDown("Crouch", TeamUtility.IO.PlayerID.One))
        {
            // Crouch toggles on the move state, as speed may equal crouchSpeed (2 in water).
            if (playerMoveState.state != PlayerMoveState.States.Crouching)
            {
                // Crouching uses crouchSpeed; leaving it restores speed, which is 2 while in
                // water.
                actualSpeed = crouchSpeed;
                playerMoveState.state = PlayerMoveState.States.Crouching;
            }
            else
            {
                actualSpeed = speed;
                playerMoveState.state = PlayerMoveState.States.Idle;
            }
        }

        // Releasing the button ends the crouch only when the hold-to-crouch option is on.
        if (TeamUtility.IO.InputManager.GetButtonUp("Crouch", TeamUtility.IO.PlayerID.One) && optionsModel.GetHoldToCrouch())
        {
            actualSpeed = speed;
            playerMoveState.state = PlayerMoveState.States.Idle;
        }
    }

    void ChangeState()
    {
        // Being airborne overrides Crouching as well, so landing ends a crouch in Idle.
        if (!characterController.isGrounded)
        {
            playerMoveState.state = PlayerMoveState.States.Jumping;
        }
        //Avoids going back to idle when the player is moving and jumps
        if (characterController.isGrounded && playerMoveState.state == PlayerMoveState.States.Jumping)
        {
            playerMoveState.state = PlayerMoveState.States.Idle;
        }
    }

    //This method also has the gravity stuff
    void UpdateMovement()
    {
        Vector3 motion = direction * actualSpeed * Time.deltaTime;

        if (characterController.isGrounded && verticalVelocity < 0)
        {
            // On the ground the fall speed resets to one step of gravity instead of building up.
            // Example: gravity of -9.81 at a 0.02 s fixed step gives -0.196.
            verticalVelocity = Physics.gravity.y * Time.deltaTime;
        }
        else
        {
            verticalVelocity += Physics.gravity.y * Time.deltaTime;
        }

        // verticalVelocity is a speed, so it is scaled by the time step again to give this step's
        // distance; inside FixedUpdate, Time.deltaTime returns the fixed step.
        motion.y = verticalVelocity * Time.deltaTime;
        characterController.Move(motion);
    }

    void UpdateAnimation()
    {
        // Walking has no case, so in that state the animator and the height are left as they were.
        switch (playerMoveState.state)
        {
            case PlayerMoveState.States.Crouching:
                animator.SetBool("Crouching", true);
                // Set on every frame that the state holds, not only when it changes.
                UpdateCharacterControllerHeight(crouchHeight);
                break;
            case PlayerMoveState.States.Jumping:
                animator.SetBool("Jumping", true);
                break;
            case PlayerMoveState.States.Idle:
                animator.SetBool("Crouching", false);
                animator.SetBool("Jumping", false);
                UpdateCharacterControllerHeight(normalHeight);
                break;
        }
    }

    void UpdateCharacterControllerHeight(float height)
    {
        characterController.height = height;
        // The centre sits at half the height: with a normal height of 2, crouching gives a height
        // of 1.5 and moves the centre from 1 to 0.75.
        characterController.center = new Vector2(0f, height / 2f);
    }
}
