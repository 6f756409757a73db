/*
 * First-person controller for a rider carrying a hobby horse. Input-action callbacks only store
 * values or start actions. Each Update then applies, in order, head bob, roll tilt, mouse look,
 * forward-only acceleration, gravity and horse placement by pitch, and all motion goes through
 * CharacterController.Move. The stunt and the hand switch are coroutines that run only while
 * airborne. They award or subtract points through ScoreManager when they finish or are cut short
 * by landing. Target speed comes from PlayerStatus, and PlayerCameraTilt is told when each jump
 * starts.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using System.Collections;

public class Player : MonoBehaviour
{
    // Reference objektů
    public static Player Instance;

    // Camera
    public float currentWalk = 4f;

    // Pohyb
    public float accelerationTime = 0.1f;
    /// <summary>
    /// Multiplies the raw look delta before smoothing; the result is applied as degrees of rotation
    /// per frame.
    /// </summary>
    public float lookSensitivity = 0.1f;
    public float smoothTime = 0.1f;
    /// <summary>
    /// Pitch clamp in degrees, used by HandleLook and also to normalise pitch for the horse pose.
    /// </summary>
    public float maxLookAngle = 80f;
    public Transform cameraRoot;

    /// <summary>
    /// Rate in units per second squared at which currentSpeed moves toward currentWalk while
    /// forward is held; deceleration is the rate toward zero otherwise.
    /// </summary>
    public float currentAcceleration = 2f;
    public float deceleration = 2.5f;
    public float rotationSpeed = 5f;
    public float gravity = -9.81f;
    public float jumpHeight = 2f;

    [SerializeField] private float idleBobSpeed = 1.5f;
    [SerializeField] private float idleBobAmount = 0.02f;
    [SerializeField] private float tiltAmount = 1.5f; // naklápění do boku
    [SerializeField] private float baseBobSpeed = 1.5f;
    [SerializeField] private float baseBobAmount = 0.05f;
    public float tiltAngle = -25f; // při běhu
    [SerializeField] private float tiltSpeed = 5f;
    [SerializeField] private float walkStepInterval = 0.5f;
    [SerializeField] private float runStepInterval = 0.25f;

    public float CurrentSpeed => currentSpeed;

    private PlayerStatus playerStatus;

    // Ovládání
    private PlayerInput controls;
    private Vector2 moveInput;
    private Vector2 lookInput;
    private Vector2 currentMove;
    private Vector2 moveVelocity;
    /// <summary>
    /// Forward speed in units per second, read by PostProcessingController and lowered by obstacle
    /// hits, failed stunts and failed hand switches.
    /// </summary>
    public float currentSpeed = 0f;
    public string obstacleTag = "Obstacle";
    /// <summary>
    /// Speed removed for each wall-like contact with an object tagged obstacleTag.
    /// </summary>
    public float obstacleImpact = 0.05f;

    public SpeedBarUI speedBar;

    private CharacterController controller;

    // Ref na h. Kameru
    [SerializeField]
    private Transform cameraHolder; // holder pro head bobbing a tilt


    // Look/rot state
    private float verticalRotation = 0f;
    private Vector2 smoothedLook;
    private Vector2 currentLookVelocity;

    // Gravitace
    private Vector3 playerVelocity;
    /// <summary>
    /// Copied from the CharacterController in HandleMovement; head bob and tilt run before that in
    /// Update, so they see the previous frame's value.
    /// </summary>
    public bool isGrounded = false;
    [SerializeField]
    private LayerMask groundMask = ~0; // ~0 = všechny vrstvy

    // Naklánění

    public PlayerCameraTilt cameraTiltRoot;


    // head bob
    private float defaultYPos;
    private float bobTimer = 0f;
    private Quaternion defaultRot;
    private float stepTimer = 0f;

    // Hobby horse 
    public Transform horseTransform;
    public float horseFollowSpeed = 8f;
    /// <summary>
    /// Poses for looking fully down or fully up. Only their y and z are used; x always comes from
    /// the rest pose.
    /// </summary>
    public Vector3 horseDownLocalPos = new Vector3(0f, -0.4f, 0.3f);
    public float horseDownRotZ = 50f;
    public Vector3 horseUpLocalPos = new Vector3(0f, 0.3f, 0.45f);
    public float horseUpRotZ = -40f;
    [Header("Stunt")]
    public float stuntDuration = 1f;
    public int stuntScore = 50;
    /// <summary>
    /// Rest pose captured in Start; hand switches overwrite the position so that the pitch pose
    /// follows the new side.
    /// </summary>
    private Vector3 horseDefaultLocalPos;
    private float horseDefaultLocalRotZ;

    private bool stuntInProgress = false;


    /// <summary>
    /// Flipped only when a hand switch finishes in the air.
    /// </summary>
    private bool isOnRightHand = true;
    private bool isPerformingStunt = false;
    private bool isSwitchingHands = false;
    [SerializeField]
    private Transform hobbyHorseModel; // model koně

    private void Start()
    {
        // Rest height and rotation of the camera holder, which bob and tilt are offsets from.
        defaultYPos = cameraHolder.localPosition.y;
        defaultRot = cameraHolder.localRotation;

        if (horseTransform != null)
        {
            horseDefaultLocalPos = horseTransform.localPosition;
            horseDefaultLocalRotZ = horseTransform.localEulerAngles.z;
        }

        // Target speed starts from PlayerStatus and is refreshed on every HandleMovement.
        if (playerStatus == null)
            playerStatus = GetComponent<PlayerStatus>();

        currentWalk = playerStatus.currentSpeed;
    }

    /// <summary>
    /// Sphere cast from just above the pivot, downward past half the controller height; a hit
    /// counts as ground only if its normal is within 60° of up. Example: a height of 1.7 gives a
    /// cast length of 1.15.
    /// </summary>
    private bool CheckGround()
    {
        Vector3 origin = transform.position + Vector3.up * 0.1f;
        float radius = controller.radius * 0.9f;
        float dist = (controller.height / 2f) + 0.3f;

        if (Physics.SphereCast(origin, radius, Vector3.down, out RaycastHit hit, dist, groundMask))
        {
            return Vector3.Angle(hit.normal, Vector3.up) <= 60f;
        }

        return false;
    }

    private void Awake()
    {
        // The first instance keeps Instance; later ones still run but can't be reached through it.
        if (Instance == null)
        {
            Instance = this;
        }

        controls = new PlayerInput();
        controller = GetComponent<CharacterController>();
    }

    private void OnEnable()
    {
        // Callbacks only store input, and Update consumes it each frame.
        controls.Gameplay.Move.performed += ctx => moveInput = ctx.ReadValue<Vector2>();
        controls.Gameplay.Move.canceled += ctx => moveInput = Vector2.zero;

        controls.Gameplay.Look.performed += ctx => lookInput = ctx.ReadValue<Vector2>();
        controls.Gameplay.Look.canceled += ctx => lookInput = Vector2.zero;

        controls.Gameplay.Jump.performed += ctx => TryJump();
        controls.Gameplay.LeftInteract.performed += ctx => TryStartStunt();
        // Every press starts the coroutine; the coroutine itself rejects presses while grounded,
        // mid-stunt or already switching.
        controls.Gameplay.RightInteract.performed += ctx => StartCoroutine(ToggleHorseHandCoroutine());


        controls.Enable();
    }



    private void OnDisable()
    {
        controls.Disable();
    }

    private void Update()
    {
        HandleHeadBob();
        HandleCameraTilt();

        HandleLook();
        HandleMovement();
        HandleGravity();
        UpdateHorseByLook();

        // The speed bar's runActivated flag makes this a one-time call once speed passes 2.
        if (currentSpeed > 2 && !speedBar.runActivated)
        {
            speedBar.runActivated = true;
            speedBar.ActivateRun();

        }
        // On the landing edge, air jumps are refilled to currentDoubleJumps + 1, so one double
        // jump gives two airborne jumps. With zero, jumpsRemaining keeps its old value.
        if (!wasGrounded && isGrounded)
        {
            // Zachování počtu zbývajících skoků
            if (playerStatus.currentDoubleJumps >= 1)
            {
                jumpsRemaining = playerStatus.currentDoubleJumps + 1;
            }
        }
        wasGrounded = isGrounded;
    }

    private void LateUpdate()
    {
        // Each frame the controller's height eases toward 1.7 and its center toward the local
        // origin, so any change made elsewhere decays back.
        controller.height = Mathf.Lerp(controller.height, 1.7f, Time.deltaTime);
        controller.center = Vector3.Lerp(controller.center, new Vector3(0, 0, 0), Time.deltaTime);
    }


    private void HandleGravity()
    {
        if (isGrounded)
        {
            // A small fixed downward speed on the ground keeps the controller pressed to the floor
            // instead of letting fall speed build up; upward jump speed is left alone.
            if (playerVelocity.y < 0)
            {
                playerVelocity.y = -2f;
            }

        }
        playerVelocity.y += gravity * Time.deltaTime;

        controller.Move(playerVelocity * Time.deltaTime);
    }

    private void HandleMovement()
    {
        isGrounded = controller.isGrounded;

        if (playerStatus != null)
        {
            currentWalk = playerStatus.currentSpeed;
        }


        // Direction is the body's flattened forward. Sideways input is never applied, and only
        // forward input above 0.1 accelerates.
        Vector3 move = new Vector3(transform.forward.x, 0f, transform.forward.z).normalized;

        if (moveInput.y > 0.1f)
        {
            // Example: currentAcceleration 2 at 60 fps adds about 0.033 per frame, so reaching a
            // currentWalk of 4 from rest takes about 2 s.
            currentSpeed = Mathf.MoveTowards(currentSpeed, currentWalk, currentAcceleration * Time.deltaTime);
        }
        else
        {
            currentSpeed = Mathf.MoveTowards(currentSpeed, 0, deceleration * Time.deltaTime);
        }


        Vector3 targetVelocity = move * currentSpeed;

        // pohyb je tedy Move(rychlost * čas)
        controller.Move(targetVelocity * Time.deltaTime);

    }

    private void HandleLook()
    {

        // SmoothDamp eases the per-frame look delta toward the target, so the view keeps turning
        // briefly after input stops; ResetLook clears this state.
        Vector2 targetLook = lookInput * lookSensitivity;

        // plynulé k cíli vstupu

        smoothedLook = Vector2.SmoothDamp(smoothedLook, targetLook, ref currentLookVelocity, smoothTime);

        float deltaX = smoothedLook.x;
        float deltaY = smoothedLook.y;

        // Yaw turns the whole body, while pitch turns only the camera root, clamped to
        // ±maxLookAngle, with positive values looking down.
        transform.Rotate(Vector3.up * deltaX);

        verticalRotation -= deltaY;
        verticalRotation = Mathf.Clamp(verticalRotation, -maxLookAngle, maxLookAngle);
        cameraRoot.localRotation = Quaternion.Euler(verticalRotation, 0f, 0f);

    }

    public void ResetLook()
    {
        smoothedLook = Vector2.zero;
        currentLookVelocity = Vector2.zero;
    }

    public void TryJump()
    {
        if (isGrounded)
        {
            // Upward speed derived from jumpHeight and gravity; with the defaults 2 and -9.81 this
            // is sqrt(29.43), about 5.42.
            playerVelocity.y = Mathf.Sqrt(jumpHeight * -1.5f * gravity);
            cameraTiltRoot.TriggerJumpTilt();
        }
        // Each air jump spends one of jumpsRemaining, which is refilled on landing in Update.
        if (!isGrounded && jumpsRemaining > 0)
        {
            playerVelocity.y = Mathf.Sqrt(jumpHeight * -1.5f * gravity);
            cameraTiltRoot.TriggerJumpTilt();

            jumpsRemaining--;
        }
    }

    /// <summary>
    /// Raises the PlayerStatus speed target by 0.5, which HandleMovement picks up as the new
    /// currentWalk.
    /// </summary>
    public void OnRunStep()
    {
        if (playerStatus != null)
        {
            playerStatus.currentSpeed += 0.5f;
        }
    }

    private void HandleHeadBob()
    {
        if (!isGrounded)
        {
            return;
        }

        // A speed of 8 counts as full. Example: speed 4 gives 0.5, which with the defaults is a
        // bob speed of 3 and an amount of 0.035.
        float normalizedSpeed = Mathf.Clamp01(currentSpeed / 8f);

        if (normalizedSpeed > 0.1f)
        {
            float adjustedBobSpeed = Mathf.Lerp(idleBobSpeed, baseBobSpeed * 3f, normalizedSpeed);
            float adjustedBobAmount = Mathf.Lerp(idleBobAmount, baseBobAmount, normalizedSpeed);

            bobTimer += Time.deltaTime * adjustedBobSpeed;
            float y = defaultYPos + Mathf.Sin(bobTimer) * adjustedBobAmount;
            // Sideways sway at half the vertical frequency and half the amount.
            float x = Mathf.Cos(bobTimer / 2f) * adjustedBobAmount * 0.5f; // jemný bok

            cameraHolder.localPosition = new Vector3(x, y, cameraHolder.localPosition.z);
        }
        else
        {
            // Idle bobbing — vždy aktivní
            bobTimer += Time.deltaTime * idleBobSpeed;
            float y = defaultYPos + Mathf.Sin(bobTimer) * idleBobAmount;
            // Eases toward centre x and the idle height instead of snapping there.
            cameraHolder.localPosition = Vector3.Lerp(cameraHolder.localPosition, new Vector3(0f, y, cameraHolder.localPosition.z), Time.deltaTime * 2f);
        }
    }


    private void HandleCameraTilt()
    {
        float normalizedSpeed = Mathf.Clamp01(currentSpeed / 8f);

        // Roll starts only above a normalised speed of 0.3 (speed 2.4) and follows bobTimer, so it
        // stays in step with the bob.
        if (normalizedSpeed > 0.3f)
        {
            float tilt = Mathf.Sin(bobTimer) * tiltAmount * normalizedSpeed;
            Quaternion targetRot = Quaternion.Euler(0f, 0f, tilt);
            cameraHolder.localRotation = Quaternion.Lerp(cameraHolder.localRotation, targetRot, Time.deltaTime * tiltSpeed);
        }
        else
        {
            cameraHolder.localRotation = Quaternion.Lerp(cameraHolder.localRotation, defaultRot, Time.deltaTime * tiltSpeed);
        }
    }

    private void UpdateHorseByLook()
    {
        if (horseTransform == null) return;

        // Pitch mapped to -1..1. Example: looking down 40° with maxLookAngle 80 gives 0.5, a
        // target halfway between the rest pose and the down pose.
        float normalizedVertical = Mathf.Clamp(verticalRotation / maxLookAngle, -1f, 1f);

        Vector3 targetPos;
        float targetRotZ;

        if (normalizedVertical >= 0f)
        {
            // Dívá se dolů
            targetPos = Vector3.Lerp(horseDefaultLocalPos, new Vector3(horseDefaultLocalPos.x, horseDownLocalPos.y, horseDownLocalPos.z), normalizedVertical);
            targetRotZ = Mathf.LerpAngle(horseDefaultLocalRotZ, horseDownRotZ, normalizedVertical);
        }
        else
        {
            // Dívá se nahoru
            float upT = -normalizedVertical;
            targetPos = Vector3.Lerp(horseDefaultLocalPos, new Vector3(horseDefaultLocalPos.x, horseUpLocalPos.y, horseUpLocalPos.z), upT);
            targetRotZ = Mathf.LerpAngle(horseDefaultLocalRotZ, horseUpRotZ, upT);
        }

        // Zajisti plynulost pohybu svislého pohybu
        horseTransform.localPosition = Vector3.Lerp(horseTransform.localPosition, targetPos, Time.deltaTime * horseFollowSpeed);
        Vector3 currentRot = horseTransform.localEulerAngles;
        float newZ = Mathf.LerpAngle(currentRot.z, targetRotZ, Time.deltaTime * horseFollowSpeed);
        horseTransform.localEulerAngles = new Vector3(currentRot.x, currentRot.y, newZ);
    }

    void ApplyObstacleImpact(float amount)
    {
        currentSpeed = Mathf.Max(0, currentSpeed - amount);
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.gameObject.CompareTag(obstacleTag))
        {
            // Acts only on wall-like contacts, whose normals have a dot with up between -0.5 and
            // 0.5 (60° to 120° from up), so landing on top of an obstacle costs no speed. Both
            // Move calls in a frame can report contacts.
            float dot = Vector3.Dot(hit.normal, Vector3.up);

            if (dot < 0.5f && dot > -0.5f)
            {
                ApplyObstacleImpact(obstacleImpact);
            }
        }
    }
    private int jumpsRemaining = 0;
    private bool wasGrounded = true;
    public void TryStartStunt()
    {
        // Needs a horse; the coroutine further requires being airborne.
        if (isPerformingStunt || horseTransform == null) return;
        StartCoroutine(StuntCoroutine());

    }

    private IEnumerator StuntCoroutine()
    {
        // A press on the ground does nothing.
        if (isGrounded || isPerformingStunt) yield break;

        isPerformingStunt = true;

        float duration = stuntDuration;
        float elapsed = 0f;

        // Spins the horse one full turn about its local y over stuntDuration.
        float startRotation = horseTransform.localEulerAngles.y;
        float targetRotation = startRotation + 360f;
        bool stuntCompleted = false;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;

            // Plain Lerp on raw degrees lets the value pass 360, so the full turn is kept instead
            // of taking the shortest way.
            float currentY = Mathf.Lerp(startRotation, targetRotation, t);
            horseTransform.localEulerAngles = new Vector3(
                horseTransform.localEulerAngles.x,
                currentY,
                horseTransform.localEulerAngles.z
            );

            // Landing mid-spin ends the stunt as a failure.
            if (isGrounded)
            {
                stuntCompleted = false;
                break;
            }


            yield return null;
        }

        // Success needs the full duration in the air. The reward is a fixed 25 points, which the
        // score combo can multiply.
        if (elapsed >= duration && !isGrounded)
        {
            stuntCompleted = true;
        }

        if (stuntCompleted)
        {
            ScoreManager.Instance.AddScore(25);
        }
        else
        {

            // Failure costs 2 speed and 10 points, and eases the horse back to its starting angle.
            currentSpeed = Mathf.Max(0f, currentSpeed - 2f); // zpomalení, hráč se rozhodil

            // vždy když se dopadne na zem před dokončením stuntu, tak pomalu vrátit koně na místo
            StartCoroutine(SmoothReturnHorseRotation(startRotation));

            ScoreManager.Instance.SubtractScore(10);
        }

        isPerformingStunt = false;
    }

    private IEnumerator SmoothReturnHorseRotation(float targetY)
    {
        // LerpAngle takes the shortest way back to targetY over 0.4 s.
        float duration = 0.4f;
        float elapsed = 0f;

        float startY = horseTransform.localEulerAngles.y;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;
            float currentY = Mathf.LerpAngle(startY, targetY, t);

            horseTransform.localEulerAngles = new Vector3(
                horseTransform.localEulerAngles.x,
                currentY,
                horseTransform.localEulerAngles.z
            );

            yield return null;
        }
    }


    private IEnumerator ToggleHorseHandCoroutine()
    {
        // Runs only in the air, and not during a stunt or another switch.
        if (isGrounded || isSwitchingHands || isPerformingStunt) yield break;

        isSwitchingHands = true;

        float duration = 0.7f;
        float elapsed = 0f;

        Vector3 startPos = hobbyHorseModel.localPosition;
        Quaternion startRot = hobbyHorseModel.localRotation;

        Vector3 targetPos;
        Quaternion targetRot;

        if (isOnRightHand)
        {
            // Přechod z pravé na levou ruku
            targetPos = new Vector3(-0.25f, startPos.y, startPos.z);
            targetRot = Quaternion.Euler(startRot.eulerAngles.x, 100f, startRot.eulerAngles.z);
            // Moves the pitch-follow rest pose to the new side at once, before the switch has
            // succeeded.
            horseDefaultLocalPos = targetPos;
        }
        else
        {
            // Přechod na pravou ruku
            targetPos = new Vector3(0.25f, startPos.y, startPos.z);
            targetRot = Quaternion.Euler(startRot.eulerAngles.x, 80f, startRot.eulerAngles.z);
            horseDefaultLocalPos = targetPos;
        }

        bool switchCompleted = false;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;

            hobbyHorseModel.localPosition = Vector3.Lerp(startPos, targetPos, t);
            hobbyHorseModel.localRotation = Quaternion.Lerp(startRot, targetRot, t);

            if (isGrounded)
            {
                switchCompleted = false;
                break; // Hráč se dotkne země — ruku na správné místo už nepřepneme
            }

            yield return null;
        }

        // Snaps to the target and flips the hand only if still airborne; a landing leaves
        // isOnRightHand unchanged.
        if (!isGrounded)
        {
            hobbyHorseModel.localPosition = targetPos;
            hobbyHorseModel.localRotation = targetRot;
            switchCompleted = true;
            isOnRightHand = !isOnRightHand; // reálně přehodit ruku
        }

        if (switchCompleted)
        {
            ScoreManager.Instance?.AddScore(10);
        }
        else
        {
            currentSpeed = Mathf.Max(0f, currentSpeed - 1f);
            // Because isOnRightHand was not flipped, this eases the model back to the hand it
            // started on.
            StartCoroutine(SmoothReturnHorseHand(isOnRightHand));
        }

        isSwitchingHands = false;
    }

    private IEnumerator SmoothReturnHorseHand(bool onRightHand)
    {
        float duration = 0.35f;
        float elapsed = 0f;

        Vector3 startPos = hobbyHorseModel.localPosition;
        Quaternion startRot = hobbyHorseModel.localRotation;

        Vector3 targetPos = onRightHand ? new Vector3(0.25f, startPos.y, startPos.z) : new Vector3(-0.25f, startPos.y, startPos.z);
        Quaternion targetRot = onRightHand ? Quaternion.Euler(startRot.eulerAngles.x, 80f, startRot.eulerAngles.z) : Quaternion.Euler(startRot.eulerAngles.x, 100f, startRot.eulerAngles.z);
        // Also resets the pitch-follow rest pose to that hand.
        horseDefaultLocalPos = targetPos;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;

            hobbyHorseModel.localPosition = Vector3.Lerp(startPos, targetPos, t);
            hobbyHorseModel.localRotation = Quaternion.Lerp(startRot, targetRot, t);

            yield return null;
        }

        hobbyHorseModel.localPosition = targetPos;
        hobbyHorseModel.localRotation = targetRot;
    }
}
