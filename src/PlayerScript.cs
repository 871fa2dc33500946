/*
 * Controls a 2D platformer character. Update reads horizontal input, starts and shapes jumps,
 * emits dust, turns the graphics and feeds the Animator, while FixedUpdate applies the horizontal
 * speed to the Rigidbody2D. Ground and obstacle contact arrive from outside through
 * DetectFloorCollision and DetectObstacleCollision. On each LayerCambiato it switches mask and
 * spins, and it also super-jumps if it is touching an obstacle at that moment.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour
{

    public float moveSpeed = 5f;

    public float jumpForce = 10f;
    public float iperJumpMult = 2;
    /// <summary>
    /// IperJump multiplies this by iperJumpMult: with the defaults, 2 × 20 gives an impulse of 40,
    /// four times a normal jump.
    /// </summary>
    public float iperJumpForce = 20f;
    public float fallMultiplier = 2.5f; // Quanto si cade forte
    public float lowJumpMultiplier = 2f; // Quanto si corta il salto se si lascia il tasto
    public int jumpsAvailable = 1;
    public int jumpsMaximum = 1;
    public KeyCode jumpKey = KeyCode.Space;
    public KeyCode swapKey = KeyCode.E;

    public bool isFacingRight = true;
    float hor;
    public bool isGrounded;
    public bool collidingObstacles;
    public bool isNormalJumping;

    public Rigidbody2D rb;
    public GameObject GFX;
    public ParticleSystem dust;
    public ParticleSystem superJump;

    [Space]
    public Animator anim;
    bool isMoving;

    [Space]
    public GameObject seaMask;
    public GameObject knightMask;
    GameObject currentMask;

    private CambioLayer layerManager;
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        // Finds the manager by the object name CambioLayer; OnDestroy removes this subscription
        // again.
        layerManager = GameObject.Find("CambioLayer").GetComponent<CambioLayer>();
        layerManager.LayerCambiato += ReactToChangedLayer;

        changeMask();
    }

    void Update()
    {
        hor = Input.GetAxis("Horizontal");



        // Needs both a spare jump and ground contact; DetectFloorCollision(true) refills
        // jumpsAvailable to jumpsMaximum.
        if (jumpsAvailable > 0 && Input.GetKeyDown(jumpKey) && isGrounded)
        {
            dust.Play();
            Jump();
            isNormalJumping = true;
        }

        ApplyJumpPhysics();

        if (Input.GetKey("a") && isGrounded)
        {
            
            dust.Play();
        }
        if (Input.GetKey("d") && isGrounded)
        {
           
            dust.Play();
        }

        

        if (hor > 0 && !isFacingRight)
        {
            isFacingRight = true;
            RotatePlayer();
        }
        if (hor < 0 && isFacingRight)
        {
            isFacingRight = false;
            RotatePlayer();
        }

        UpdateAnimator();
    }
    /// <summary>
    /// Sets x directly on each physics step and keeps y, so gravity and jumps still act vertically.
    /// </summary>
    private void FixedUpdate()
    {
        // Movimento orizzontale
        rb.linearVelocity = new Vector3(hor * moveSpeed, rb.linearVelocity.y);
    }

    public void Jump()
    {
        Debug.LogWarning("Jumping");
        // Reset velocità verticale prima del salto per uniformità
        rb.linearVelocity = new Vector3(rb.linearVelocity.x, 0);
        // Because y was just zeroed, the impulse gives the same height whether the body was rising
        // or falling.
        rb.AddForce(Vector3.up * jumpForce, ForceMode2D.Impulse);
        jumpsAvailable--;
        AudioManager.instance.Play("Jump");
        anim.SetTrigger("Jump");
    }

    public void IperJump()
    {
        // Unlike Jump, this spends no jump and does not set isNormalJumping.
        rb.linearVelocity = new Vector3(rb.linearVelocity.x, 0);
        rb.AddForce(Vector3.up * iperJumpMult * iperJumpForce, ForceMode2D.Impulse);
        superJump.Play();
        anim.SetTrigger("Jump");
        AudioManager.instance.Play("SuperJump");
        CameraFollow.instance.TriggerShake();
    }

    public void DetectFloorCollision(bool value)
    {
        isGrounded = value;
        if (value)
        {
            ResetJumps();
            isNormalJumping = false;
            // Clears any Jump trigger still queued, so it does not fire after landing.
            anim.ResetTrigger("Jump");
            AudioManager.instance.Play("Land");
        }
        
    }

    public void DetectObstacleCollision(bool value)
    {
        collidingObstacles = value;
    }

    public void ResetJumps()
    {
        jumpsAvailable = jumpsMaximum;
    }

    private void ApplyJumpPhysics()
    {
        if (isNormalJumping)
        {
            // Se il giocatore sta discendendo, aumenta la gravità
            if (rb.linearVelocity.y < 0)
            {
                // Example: with a gravity y of −9.81 and fallMultiplier 2.5, each frame adds −9.81
                // × 1.5 × deltaTime, about −0.245 at 60 fps.
                rb.linearVelocity += Vector2.up * Physics2D.gravity.y * (fallMultiplier - 1) * Time.deltaTime;
            }
            // Se hai lasciato il tasto salto prima del picco, taglia l'altezza
            else if (rb.linearVelocity.y > 0 && !Input.GetKey(jumpKey))
            {
                // With lowJumpMultiplier 2, this doubles the effective gravity while the key is up
                // and the body still rises, cutting the jump short.
                rb.linearVelocity += Vector2.up * Physics2D.gravity.y * (lowJumpMultiplier - 1) * Time.deltaTime;
            }
        }

    }

    void UpdateAnimator()
    {
        anim.SetBool("isMoving", hor != 0);
        anim.SetBool("isGrounded", isGrounded);
    }

    public void RotatePlayer()
    {
        if (isFacingRight)
            GFX.transform.rotation = Quaternion.Euler(0, 0, 0);
        else
            GFX.transform.rotation = Quaternion.Euler(0, -180, 0);
    }
    void ReactToChangedLayer()
    {
        // collidingObstacles is set through HitboxCollider, so touching an obstacle as the layer
        // changes launches the player.
        if (collidingObstacles)
        {
            IperJump();
        }
        changeMask();
        AudioManager.instance.Play("Spin");
        anim.SetTrigger("Spin");
    }

    void changeMask()
    {
        if (currentMask != seaMask)
        {
            currentMask = seaMask;
            seaMask.SetActive(true);
            knightMask.SetActive(false);
        }
        else if (currentMask != knightMask)
        {
            currentMask = knightMask;
            knightMask.SetActive(true);
            seaMask.SetActive(false);
        } else
        {
            // Reached only when seaMask and knightMask are the same object and that object is
            // already current.
            currentMask = null;
        }
    }

    void OnDestroy()
    {
        // Without this, a CambioLayer that outlives the player would keep calling into a destroyed
        // object.
        layerManager.LayerCambiato -= ReactToChangedLayer;
    }
}
