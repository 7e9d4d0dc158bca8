/*
 * Runs a networked first-person player. The owner's Input System callbacks (OnMove, OnLook, OnJump
 * and the rest) mostly just store values or flags, and Update applies them each frame through
 * CameraMovementUpdate and MovementUpdate. Each owner frame, MovementUpdate picks one
 * PlayerMovementState from the slide, dash, grounded and sprint inputs, then moves the
 * CharacterController for that state. Health is a server-written network variable that changes
 * only through server RPCs. Every instance reads health in Update to switch between dead and
 * alive. Sprint, jump and dash share one stamina pool, which regenerates only after a pause in
 * spending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine.Animations.Rigging;

/// <summary>
/// TakeDamage is the damage entry point and forwards to a server RPC, so health only changes on the
/// server.
/// </summary>
public class PlayerController : NetworkBehaviour, IHealth
{
    //parameter numbers
    public float lookSensitivity = 300;
    public float moveSpeed = 6;
    public float jumpForce = 10;
    public float jumpStaminaCost = 1;
    public float maxHealth = 20;
    /// <summary>
    /// fov is the resting field of view; Update picks targetFov from it, scopeFov or dashFov each
    /// frame.
    /// </summary>
    public float fov = 110, maxStamina, staminaRegen, staminaRegenCooldown;
    /// <summary>
    /// Divisor of the input Lerp rate: 0.1 gives a rate of 10 * deltaTime, so smaller values
    /// respond faster.
    /// </summary>
    public float movementSmoothing = 1;
    public float inAirControlMultiplier;
    /// <summary>
    /// The FOV moves deltaTime / fovSmoothing degrees per frame, so 0.01 gives 100 degrees per
    /// second.
    /// </summary>
    public float fovSmoothing;
    /// <summary>
    /// Horizontal speed above which the view widens to dashFov, whatever the movement state.
    /// </summary>
    public float speedCutoffFOV;
    public float dashStaminaCost;
    public float targetFov;

    //dash parameters
    [Header("Dash Settings")]
    public float dashDuration = 0.5f;
    public float dashVelocity = 20;
    public float dashFov = 140;
    /// <summary>
    /// Set by OnDash and cleared by the EndDash timer, by OnSlide, or by any jump press.
    /// </summary>
    private bool isDashing;
    /// <summary>
    /// Fixed in world space when the dash starts, so turning during the dash does not steer it.
    /// </summary>
    private Vector3 dashDirection;

    //weapon parameters
    [Header("Shoot Settings")]
    public NetworkVariable<int> curGlobalWeaponIndex = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
    /// <summary>
    /// Awake fills this with 0 for every WeaponType, so later += calls on those keys find an entry.
    /// </summary>
    public Dictionary<WeaponScriptableObject.WeaponType, int> ammo = new Dictionary<WeaponScriptableObject.WeaponType, int>();

    //sprint parameters
    [Header("Sprint Settings")]
    public float sprintSpeedMultiplier = 1.5f;
    public float sprintStaminaUsage = 1;
    private bool sprintInput;
    /// <summary>
    /// Counts down every local frame; ConsumeUtility needs it at or below 0 unless the item's
    /// cooldown is 0.
    /// </summary>
    private float healCooldown;
    [HideInInspector]
    public float curStamina;
    /// <summary>
    /// Last frame's stamina; when the current value is lower, stamina was spent and the regen timer
    /// restarts.
    /// </summary>
    private float oldStamina;
    private float staminaRegenTimer;

    //crouch parameters
    [Header("Crouch Settings")]
    public float crouchMoveSpeed = 3;
    public float crouchDetectabilityMultiplier = 0.5f;

    //slide parameters
    [Header("Slide Settings")]
    public ParticleSystem slideEffect;
    public Transform SlideParent;
    /// <summary>
    /// Three separate falloffs are applied in turn each sliding frame; the Sliding case traces an
    /// example.
    /// </summary>
    public float slideDecay;
    public float slideLinearFalloff;
    public float slideExponentialFalloff;

    //references
    [Header("References")]
    public Camera cam;
    public Transform cameraHolder;
    public Animator anim;
    private Animator thirdPersonAnim;
    private SkinnedMeshRenderer thirdPersonRend;
    private Collider[] thirdPersonColliders;
    public Transform thirdPersonParent;
    public RagdollController rc;
    public Mesh armMesh;
    [HideInInspector]
    public CharacterController cc;
    public PlayerWeaponController pwc;
    public AudioSource slideSoundEffect;

    //inventory
    [Header("Inventory")]
    public List<DeployableSO> deployables = new List<DeployableSO>();
    public List<WeaponScriptableObject> weapons = new List<WeaponScriptableObject>();
    public List<UtilityItemSO> utilityItems = new List<UtilityItemSO>();

    //rig stuff
    [Header("IK Settings")]
    public ChainIKConstraint leftHandIK;

    //instance variables
    private bool isSliding;
    /// <summary>
    /// Recomputed from scratch on every owner frame in MovementUpdate; other instances only read
    /// it.
    /// </summary>
    public NetworkVariable<PlayerMovementState> curMovementState = new NetworkVariable<PlayerMovementState>(PlayerMovementState.Walking, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
    /// <summary>
    /// Camera impulses whose effect is scaled by their remaining lifetime, so they fade out as
    /// lifetime decays to 0.
    /// </summary>
    public List<CameraForce> cameraForces = new List<CameraForce>();
    /// <summary>
    /// Created in Awake, not here, so that it can start from the inspector's maxHealth.
    /// </summary>
    public NetworkVariable<float> health { get; set; }
    [HideInInspector]
    public bool isDead;
    [HideInInspector]
    public bool isFrozen;
    private Vector2 moveInputRaw;
    private bool slideInput;
    public enum PlayerMovementState
    {
        Walking,
        InAir,
        Sliding,
        Dashing,
        Sprinting,
        Crouched
    }
    public struct CameraForce
    {
        public Vector2 force;
        public float decay;
        public float lifetime;

        public CameraForce(Vector2 force, float decay, float lifetime)
        {
            this.force = force;
            this.decay = decay;
            this.lifetime = lifetime;
        }
    }

    Vector2 moveInput, lookInput;
    /// <summary>
    /// Captured only when a jump succeeds; the InAir case steers from it.
    /// </summary>
    private Vector3 inAirVelocity;
    /// <summary>
    /// Seeded from velocityTransient on each slide input and then decayed while in Sliding.
    /// </summary>
    private Vector3 slideVelocity;
    /// <summary>
    /// The last velocity MovementUpdate built; it stays zero after InAir or Sliding frames because
    /// those cases never fill intrVelocity.
    /// </summary>
    private Vector3 velocityTransient;
    /// <summary>
    /// Pitch and yaw add up here in degrees and are rebuilt into rotations each frame rather than
    /// read back from the transforms.
    /// </summary>
    float verticalVelocity, cameraPitch, playerYaw;

    public void Awake()
    {
        // Created before spawn so that OnNetworkSpawn can subscribe to it.
        health = new NetworkVariable<float>(maxHealth);
        curStamina = maxStamina;
        foreach (WeaponScriptableObject.WeaponType type in System.Enum.GetValues(typeof(WeaponScriptableObject.WeaponType)))
            ammo[type] = 0;

        pwc = GetComponent<PlayerWeaponController>();
    }
    public override void OnNetworkSpawn()
    {
        // Subscribed on spawn so every instance, owner or not, reacts to weapon and health
        // changes.
        curGlobalWeaponIndex.OnValueChanged += pwc.GlobalWeaponIndexChanged;
        health.OnValueChanged += OnHealthChange;
    }
    void Start()
    {
        cc = GetComponent<CharacterController>();
        thirdPersonRend = thirdPersonParent.GetComponentInChildren<SkinnedMeshRenderer>();
        thirdPersonAnim = thirdPersonParent.GetComponent<Animator>();
        thirdPersonColliders = thirdPersonParent.GetComponentsInChildren<Collider>();
        cam = cameraHolder.GetComponentInChildren<Camera>();


        // Only the server may write health; it resets it to the inspector's maxHealth.
        if (IsServer)
            health.Value = maxHealth;

        if(!IsLocalPlayer)
        {
            // Remote copies lose their camera and listener so that each client renders and hears
            // only its own player.
            GetComponentInChildren<Camera>().enabled = false;
            GetComponentInChildren<AudioListener>().enabled = false;
            slideEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
        else
        {
            // PlayerInput is enabled only on the local player, so the On* input callbacks fire
            // only on the owner.
            GetComponent<PlayerInput>().enabled = true;

            // The owner sees the body as arms parented to the camera holder, so they follow the
            // pitch; its colliders are disabled on this copy only.
            thirdPersonRend.sharedMesh = armMesh;
            thirdPersonParent.parent = cameraHolder;
            foreach(Collider c in thirdPersonColliders)
            {
                c.enabled = false;
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        //death
        if(health.Value <= 0 && !isDead)
        {
            // Every instance watches health; isDead makes Die and Respawn run once per change
            // rather than every frame.
            Die();
        }
        else if(health.Value > 0 && isDead)
        {
            Respawn();
        }

        // Everything below only runs on the local player.
        if(!IsLocalPlayer)
        {
            return;
        }

        CameraMovementUpdate();

        //dashing
        if (new Vector3(cc.velocity.x, 0, cc.velocity.z).magnitude > speedCutoffFOV)
            targetFov = dashFov;
        else if (pwc.gunState == PlayerWeaponController.GunState.Scoped)
            targetFov = pwc.curGun.scopeFov;
        else
            targetFov = fov;

        // FOV priority: fast horizontal movement beats the scope, and the scope beats the resting
        // fov. At fovSmoothing 0.01 and deltaTime 0.016, the FOV moves 1.6 degrees this frame.
        cam.fieldOfView = Mathf.MoveTowards(cam.fieldOfView, targetFov, Time.deltaTime / fovSmoothing);

        healCooldown -= Time.deltaTime;

        //crouch height
        if(curMovementState.Value == PlayerMovementState.Crouched || curMovementState.Value == PlayerMovementState.Sliding)
            cameraHolder.localPosition = new Vector3(cameraHolder.localPosition.x, Mathf.MoveTowards(cameraHolder.localPosition.y, 1f, Time.deltaTime * 10), cameraHolder.localPosition.z);
        else
            cameraHolder.localPosition = new Vector3(cameraHolder.localPosition.x, Mathf.MoveTowards(cameraHolder.localPosition.y, 1.8f, Time.deltaTime * 10), cameraHolder.localPosition.z);

        //sliding
        if (curMovementState.Value == PlayerMovementState.Sliding && !slideEffect.isPlaying)
        {
            // The isPlaying check starts the slide effects only once, when Sliding begins.
            slideEffect.Play();
            slideSoundEffect.Play();
        }
        if (slideEffect.isPlaying && curMovementState.Value != PlayerMovementState.Sliding)
        {
            // Stops the effects on the first frame outside Sliding; the sound is paused, not
            // stopped.
            slideEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            slideSoundEffect.Pause();
        }
        // Points the slide effect along the slide velocity; the Safe variant copes with a zero
        // velocity.
        SlideParent.transform.rotation = quaternion.LookRotationSafe(slideVelocity.normalized, Vector3.up);


        // This runs before MovementUpdate, so sprint drain from the previous frame shows up here
        // as a drop. Regen happens before oldStamina is saved, so it never counts as spending.
        if (oldStamina > curStamina)
            staminaRegenTimer = 0;

        // With staminaRegenCooldown 1 and staminaRegen 2, stamina climbs at 2 per second after one
        // second without spending, up to maxStamina.
        if (staminaRegenTimer > staminaRegenCooldown)
            curStamina = Mathf.MoveTowards(curStamina, maxStamina, staminaRegen * Time.deltaTime);

        oldStamina = curStamina;

        staminaRegenTimer += Time.deltaTime;

        //controller movement
        MovementUpdate();
    }
    /// <summary>
    /// Stops updating while frozen or dead. When scoped, look speed scales by current FOV over fov,
    /// so a 55 degree scope with a 110 fov halves sensitivity.
    /// </summary>
    private void CameraMovementUpdate()
    {
        if(isFrozen || isDead)
        {
            return;
        }


        //mouse movement values for looking around
        float lookSpeed = lookSensitivity;

        //reduce mouse sensitivity when aiming
        if(pwc.gunState == PlayerWeaponController.GunState.Scoped)
            lookSpeed *= cam.fieldOfView / fov;

        //look up and down
        cameraPitch -= lookInput.y * Time.deltaTime * lookSpeed * GameManager.instance.settingsManager.gameSettings.lookSensitivity;

        List<CameraForce> newCameraForces = new List<CameraForce>();
        for(int i = 0; i < cameraForces.Count; i++)
        {
            // Each force turns the view by force * lifetime * 10 degrees per second: force.y 1 at
            // lifetime 0.5 lowers pitch 5 degrees per second.
            cameraPitch -= cameraForces[i].force.y * Time.deltaTime * cameraForces[i].lifetime * 10;
            playerYaw -= cameraForces[i].force.x * Time.deltaTime * cameraForces[i].lifetime * 10;
            // A force is kept while its lifetime is above 0 and carried over with lifetime reduced
            // by decay * deltaTime. It contributes nothing on its final frame at 0 and is then
            // dropped.
            if (cameraForces[i].lifetime > 0)
            {
                newCameraForces.Add(new CameraForce(cameraForces[i].force, cameraForces[i].decay, Mathf.MoveTowards(cameraForces[i].lifetime, 0, Time.deltaTime * cameraForces[i].decay)));
            }
        }
        cameraForces = newCameraForces;

        // Stops the view from flipping past straight up or straight down.
        cameraPitch = Mathf.Clamp(cameraPitch, -90, 90);

        cameraHolder.localRotation = Quaternion.Euler(cameraPitch, 0, 0);


        //look left and right
        playerYaw += lookSpeed * Time.deltaTime * lookInput.x * GameManager.instance.settingsManager.gameSettings.lookSensitivity;

        // Yaw turns the whole body, while pitch turns only the camera holder.
        transform.rotation = Quaternion.Euler(new Vector3(0, playerYaw, 0));
    }
    /// <summary>
    /// Owner only; decides this frame's state from the inputs and then moves the
    /// CharacterController once for that state.
    /// </summary>
    private void MovementUpdate()
    {
        if(isFrozen || isDead || !IsOwner)
        {
            return;
        }

        // Eases the stored input toward the raw stick or keys, so direction changes ramp instead
        // of snapping.
        moveInput = Vector2.Lerp(moveInput, moveInputRaw, Time.deltaTime * (1 / movementSmoothing));

        //ground direction
        RaycastHit hit;
        // Casts 2 units down from 1 unit above the feet to read the ground normal.
        Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2f);

        Vector3 forward = transform.forward;
        Vector3 right = transform.right;

        //get vector for movement direction
        Vector3 dir = forward * moveInput.y + right * moveInput.x;
        // Tilts the direction onto the ground plane so movement follows slopes. dirTransformed
        // stays untilted and is used for air control.
        dir = Quaternion.LookRotation(Vector3.forward, hit.normal) * dir;
        Vector3 dirTransformed = transform.forward * moveInput.y + transform.right * moveInput.x ;

        //higher slow modifier
        float speedModifier = 1;
        // Shooting or scoping halves walk and sprint speed; crouch and dash ignore speedModifier.
        if (pwc.gunState == PlayerWeaponController.GunState.Shooting || pwc.gunState == PlayerWeaponController.GunState.Scoped)
        {
            speedModifier *= .5f;
        }


        //gravity
        if (cc.isGrounded && verticalVelocity <= 0)
        {
            // On the ground a constant downward speed keeps the controller pressed down; in the
            // air gravity adds up each frame.
            verticalVelocity = -9.81f;
        }
        else
            verticalVelocity -= 9.81f * Time.deltaTime;

        //movement states
        if (cc.isGrounded && slideInput)
        {
            // The order of these checks is the priority: slide input, then dash, then airborne,
            // then sprint or walk. With moveSpeed 6, a slide seeded at 9 stays Sliding until it
            // decays below 6 and becomes Crouched.
            slideVelocity.y = 0;

            if(slideVelocity.magnitude < moveSpeed)
                curMovementState.Value = PlayerMovementState.Crouched;
            else
                curMovementState.Value = PlayerMovementState.Sliding;
        }
        else if (isDashing)
        {
            curMovementState.Value = PlayerMovementState.Dashing;
        }
        else if (!cc.isGrounded)
        {
            curMovementState.Value = PlayerMovementState.InAir;
        }
        else
        {
            // Sprinting needs stamina above 0; drain can push it slightly below 0, which drops the
            // player to Walking next frame.
            if (sprintInput && curStamina > 0)
                curMovementState.Value = PlayerMovementState.Sprinting;
            else
                curMovementState.Value = PlayerMovementState.Walking;
        }
        

        //initial setup for interpolated movement vectors
        Vector3 intrVelocity = Vector3.zero;

        isSliding = false;

        switch (curMovementState.Value)
        {
            case PlayerMovementState.InAir:

                //apply air controll if player is moving too slow
                Vector3 velocity = inAirVelocity;
                velocity.y = 0;
                // Air control only applies when the jump was slower than moveSpeed + 1, and it
                // replaces the horizontal velocity outright. At moveSpeed 6, a walking jump at 6
                // steers; a sprinting jump at 9 keeps its momentum.
                if (velocity.magnitude < moveSpeed + 1)
                {
                    velocity = dirTransformed * moveSpeed * inAirControlMultiplier;
                }

                velocity.y = verticalVelocity;
                cc.Move(velocity * Time.deltaTime);

                break;
            case PlayerMovementState.Sliding:
                isSliding = true;

                // Example for the three decays: at speed 10 with slideDecay 2 and deltaTime 0.02,
                // the Lerp gives 9.6. Linear falloff 1 gives 9.58, and exponential falloff 5 takes
                // about 0.0104 more.
                slideVelocity.y = 0;

                //different effects that decay to 0 by different formula to give slide a nice feel
                slideVelocity = Vector3.Lerp(slideVelocity, Vector3.zero, slideDecay * Time.deltaTime); // normal decay for smooth stop

                slideVelocity = Vector3.MoveTowards(slideVelocity, Vector3.zero, slideLinearFalloff * Time.deltaTime); // linear falloff for max movement speed

                slideVelocity = Vector3.MoveTowards(slideVelocity, Vector3.zero, slideExponentialFalloff * Time.deltaTime / slideVelocity.magnitude); // exponential falloff for slower down at higher speeds

                

                //velocity needs to be combined with vertical velocity for gravity effects
                cc.Move((slideVelocity + Vector3.up * verticalVelocity) * Time.deltaTime);
                break;

            case PlayerMovementState.Crouched:
                // Crouch speed is fixed and ignores the shooting slowdown.
                intrVelocity = dir * crouchMoveSpeed;
                intrVelocity.y = verticalVelocity;
                cc.Move(intrVelocity * Time.deltaTime);

                break;
            case PlayerMovementState.Dashing:
                // The dash keeps its start direction, but it is re-tilted onto the current ground
                // each frame and gravity still applies.
                dir = dashDirection;
                dir = Quaternion.LookRotation(Vector3.forward, hit.normal) * dir;
                intrVelocity = dir * dashVelocity;
                intrVelocity.y = verticalVelocity;
                cc.Move(intrVelocity * Time.deltaTime);

                break;
            case PlayerMovementState.Sprinting:
                // Sprint drains stamina per second while in this state; Update's oldStamina check
                // then delays regen.
                speedModifier *= sprintSpeedMultiplier;
                curStamina -= sprintStaminaUsage * Time.deltaTime;

                intrVelocity = dir * moveSpeed * speedModifier;
                intrVelocity.y = verticalVelocity;
                cc.Move(intrVelocity * Time.deltaTime);

                break;
            case PlayerMovementState.Walking:
                intrVelocity = dir * moveSpeed * speedModifier;
                intrVelocity.y = verticalVelocity;
                cc.Move(intrVelocity * Time.deltaTime);

                break;
        }

        // Saved for the next OnSlide or OnJump, which seed their velocities from it.
        velocityTransient = intrVelocity;
    }
    // Update is called on input event
    private void OnSlide(InputValue value)
    {
        // Runs on both press and release; each call reseeds the slide from the last ground
        // velocity and ends any dash.
        slideInput = value.isPressed;
        slideVelocity = velocityTransient;

        EndDash();
    }
    private void OnSprint(InputValue value)
    {
        Debug.Log("Sprint input");
        // Holds while the button is down; MovementUpdate still needs stamina above 0 to sprint.
        sprintInput = value.isPressed;
    }
    /// <summary>
    /// Any client may call this, not only the owner, and the server spawns the projectile.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void SpawnProjectileServerRPC(Vector3 pos, Vector3 dir, int weaponIndex, ulong originID)
    {
        pwc.SpawnProjectile(pos, dir, weaponIndex, originID);
    }
    // Update is called on input event
    private void OnMove(InputValue value)
    {
        //move input is the raw vector2 user input
        moveInputRaw = value.Get<Vector2>();
        // Sends the raw input to the server, which sets the third-person animator's blend values.
        SetMoveAnimValuesServerRPC(moveInputRaw);
    }
    [ServerRpc]
    private void SetMoveAnimValuesServerRPC(Vector2 animInput)
    {
        thirdPersonAnim.SetFloat("X", animInput.x);
        thirdPersonAnim.SetFloat("Y", animInput.y);
    }
    // Update is called on input event
    private void OnLook(InputValue value)
    {
        //look input is the mouse delta
        lookInput = value.Get<Vector2>();
    }
    void OnJump()
    {
        if(isFrozen || isDead)
        {
            return;
        }

        // A jump needs stamina strictly above its cost; otherwise only the cancel sound plays.
        if (cc.isGrounded)
        {
            if(curStamina > jumpStaminaCost)
            {
                curStamina -= jumpStaminaCost;
                verticalVelocity = jumpForce;
                // Snapshots ground velocity so the InAir case can decide between momentum and air
                // control.
                inAirVelocity = velocityTransient;
            }
            else
            {
                GameManager.instance.PlaySound("cancel", Vector3.zero, false, 0);
            }
        }

        // Any jump press ends a dash, even when the jump itself fails.
        isDashing = false;
    }
    /// <summary>
    /// isDead is set first so Update does not call this again. The owner is moved to a random
    /// respawn point, GameManager's RespawnPlayer is invoked after 3 seconds, and the screen is
    /// greyed; other clients switch on the ragdoll.
    /// </summary>
    void Die()
    {
        isDead = true;

        if (IsLocalPlayer)
        {
            transform.position = GameManager.instance.respawnPoints[UnityEngine.Random.Range(0, GameManager.instance.respawnPoints.Length)].position;
            GameManager.instance.Invoke("RespawnPlayer", 3);

            GameManager.instance.uiManager.SetDeathOverlay(new Color(.5f, .5f, .5f, .8f));
        }
        else
            rc.ActivateRagdoll();
    }
    /// <summary>
    /// The owner re-equips its current weapon and clears the overlay; other clients switch off the
    /// ragdoll.
    /// </summary>
    void Respawn()
    {
        isDead = false;

        if (IsLocalPlayer)
        {
            pwc.ChangeWeapon(pwc.curWeaponIndex);

            GameManager.instance.uiManager.SetDeathOverlay(new Color(0, 0, 0, 0));
        }
        else
            rc.DeactivateRagdoll();
    }
    /// <summary>
    /// Uses the first utility item; with none, ConsumeUtility receives null and plays the cancel
    /// sound.
    /// </summary>
    void OnWeaponSwap4()
    {
        if (isFrozen || isDead)
        {
            return;
        }

        ConsumeUtility(utilityItems.Count > 0 ? utilityItems[0] : null);
    }
    void OnDeploy()
    {
        if (isFrozen || isDead)
        {
            return;
        }

        DeployDeployable();
    }

    void OnInteract()
    {
        //find interactable
        RaycastHit hit;
        // Looks 5 units along the camera and accepts an IInteractable on the hit object or on its
        // root.
        if(Physics.Raycast(cameraHolder.transform.position, cameraHolder.transform.forward, out hit, 5f))
        {
            IInteractable interactable = hit.transform.GetComponent<IInteractable>();
            if (interactable == null)
                interactable = hit.transform.root.GetComponent<IInteractable>();
            if (interactable != null)
                interactable.OnInteract();
        }
    }

    /// <summary>
    /// Places the first deployable one unit in front of the player and removes it from the
    /// inventory.
    /// </summary>
    void DeployDeployable()
    {
        if (deployables.Count <= 0)
            return;

        GameManager.instance.DeployDeployable(deployables[0], transform.position + transform.forward);
        deployables.RemoveAt(0);
    }
    /// <summary>
    /// Items with cooldown 0 skip the heal cooldown. ammoGains is indexed by WeaponType order, so
    /// entry i adds to the type with value i.
    /// </summary>
    public void ConsumeUtility(UtilityItemSO item)
    {
        if (item != null && (healCooldown <= 0 || item.cooldown == 0))
        {
            RestoreHealthServerRPC(item.healthGain);
            utilityItems.Remove(item);

            GameManager.instance.PlaySound("heal", Vector3.zero, false, 0);

            healCooldown = item.cooldown;

            for(int i = 0; i < item.ammoGains.Length; i++)
            {
                ammo[(WeaponScriptableObject.WeaponType)i] += item.ammoGains[i];
            }
        }
        else
        {
            GameManager.instance.PlaySound("cancel", Vector3.zero, false, 0);
        }
    }

    /// <summary>
    /// Counts only the non-null slots, since the weapons list may hold empty entries.
    /// </summary>
    public int ActiveWeaponCount()
    {
        int count = 0;
        //count the valid weapons
        for(int i = 0; i < weapons.Count; i++)
        {
            if(weapons[i] != null)
                count++;
        }

        return count;
    }
    /// <summary>
    /// The early return means a player already at 0 gives no second kill. On a kill, score always
    /// goes to originID; PvP kills also give the killer gold equal to the victim's gold.
    /// </summary>
    [ServerRpc(RequireOwnership = false)] //server rpc without ownership can be run by any client
    void TakeDamageServerRPC(float damage, ulong originID, bool isPvp = true)
    {
        //damage is taken on the server
        if (health.Value <= 0)
        {
            return;
        }

        health.Value -= damage;

        if (health.Value <= 0)
        {
            if (isPvp)
            {
                //kill sound effect
                GameManager.instance.SpawnSoundTargetedClientRPC("kill_player", Vector3.zero, originID, 0f);
                GameManager.instance.SpawnEffect("gold", GameManager.instance.players[(int)originID].transform.position + Vector3.up * 1.8f, true);
                GameManager.instance.AddGold((int)originID, GameManager.instance.playerMatchInfos[(int)OwnerClientId].gold);
            }
            

            GameManager.instance.IncrementScore((int)originID);
        }
    }
    /// <summary>
    /// MoveTowards adds up to healthGain without passing maxHealth: 15 + 8 with a max of 20 gives
    /// 20.
    /// </summary>
    [ServerRpc]
    public void RestoreHealthServerRPC(float healthGain)
    {
        //health is modified on the server
        health.Value = Mathf.MoveTowards(health.Value, maxHealth, healthGain);
    }
    public void TakeDamage(float damage, ulong originID, bool isPvp)
    {
        TakeDamageServerRPC(damage, originID, isPvp);
    }
    /// <summary>
    /// Stamina must be strictly above the cost. The direction comes from the smoothed input, so
    /// with no input it is zero and the dash does not move horizontally.
    /// </summary>
    void OnDash()
    {
        if(!isDashing && curStamina > dashStaminaCost)
        {
            curStamina -= dashStaminaCost;

            GameManager.instance.PlaySound("dash_whoosh", transform.position, false, 0);

            //start dash
            isDashing = true;

            Vector3 forward = transform.forward;
            Vector3 right = transform.right;

            //get vector for movement direction
            dashDirection = forward * moveInput.y + right * moveInput.x;

            //end dash after duration
            Invoke("EndDash", dashDuration);
        }
    }
    void EndDash()
    {
        isDashing = false;
    }
    /// <summary>
    /// Only the owning client flashes, and only when health went down.
    /// </summary>
    void OnHealthChange(float before, float after)
    {
        //only create for the person taking damage
        if (!IsOwner)
            return;

        if(before > after)
            StartCoroutine("HurtFlash");
    }
    /// <summary>
    /// Ramps a red overlay over about 0.15 seconds, then sets it back to the death grey if dead or
    /// clears it otherwise.
    /// </summary>
    IEnumerator HurtFlash()
    {
        GameManager.instance.uiManager.SetDeathOverlay(new Color(1, 0, 0, .1f));
        yield return new WaitForSeconds(0.05f);
        GameManager.instance.uiManager.SetDeathOverlay(new Color(1, 0, 0, .3f));
        yield return new WaitForSeconds(0.05f);
        GameManager.instance.uiManager.SetDeathOverlay(new Color(1, 0, 0, .5f));
        yield return new WaitForSeconds(0.05f);
        GameManager.instance.uiManager.SetDeathOverlay(new Color(.5f, .5f, .5f, isDead ? .8f : 0f));
    }
}
