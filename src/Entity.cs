/*
 * Health, cooldown and control state shared by the player and enemies. Update ticks down two
 * cooldown timers. FixedUpdate checks for ground on layer 6. TakeDamage applies damage, a stagger
 * or a knock-off launch, and death. A landing after a knock-off hands movement back to the
 * NavMeshAgent. Controllers react through takeDamageEvent and ControlledRecoverEvent.
 */
using UnityEngine;
using UnityEngine.AI;

public class Entity : MonoBehaviour
{
    public UnityEngine.AudioSource m_VoiceSource { get; private set; }
    public Rigidbody m_Rigidbody { get; private set; }
    public NavMeshAgent m_NavMeshAgent { get; private set; }
    public Collider m_Collider { get; private set; }

    public float health;
    public float healthMax;

    public float coldTime_YasuoE;
    public float coldTime_Attack;

    public float moveSpeed = 10;
    public float maxDepenetrationVelocity = 10;

    public bool attackStopping;
    public bool isControlled { get { return stiff || knockOff; } }
    public bool knockOff;

    public Animator m_Animator;
    public SkinnedMeshRenderer m_ModelRenderer;

    private Collider[] colliderBuffer = new Collider[1];
    public bool isGrounded;
    private float groundCheckWakeTime;
    public int originLayer { get; private set; }

    public delegate void TakeDamageEvent(float damage);
    public event TakeDamageEvent takeDamageEvent;
    public delegate void VoidEvent();
    public event VoidEvent ControlledRecoverEvent;
    /// <summary>
    /// Exact comparison works because TakeDamage clamps health at 0.
    /// </summary>
    public bool IsDead { get { return health == 0; } }
    public bool stiff;
    public bool invincible;

    virtual protected void Awake()
    {
        m_VoiceSource = GetComponent<AudioSource>();
        m_Rigidbody = GetComponent<Rigidbody>();
        m_NavMeshAgent = GetComponent<NavMeshAgent>();
        m_Collider = GetComponent<Collider>();

        // The cap limits how fast the body is pushed out of overlapping colliders.
        m_Rigidbody.maxDepenetrationVelocity = maxDepenetrationVelocity;

        originLayer = gameObject.layer;
    }

    virtual protected void Update()
    {
        coldTime_YasuoE = Mathf.Max(0, coldTime_YasuoE - Time.deltaTime);
        coldTime_Attack = Mathf.Max(0, coldTime_Attack - Time.deltaTime);
    }

    virtual protected void FixedUpdate()
    {
        GroundCheck();
    }

    #region Ground Check
    protected virtual void GroundCheck()
    {
        // For 0.15 seconds after KnockOff the check is skipped, so the launch does not count as a
        // landing while still on the ground.
        if (Time.time > groundCheckWakeTime)
        {
            // The collider must be a CapsuleCollider, or the cast yields null and reading radius
            // throws.
            float radius = (m_Collider as CapsuleCollider).radius;
            Vector3 spherePos = transform.position + transform.up * radius;//padding

            // A 0.1 unit capsule sits just above the feet; a one-slot buffer is enough because
            // only whether any ground overlaps matters.
            if (Physics.OverlapCapsuleNonAlloc(spherePos - transform.up * 0.1f, spherePos, radius, colliderBuffer, 1 << 6) == 0)
            {
                SetGroundedState(false);
            }
            else
            {
                SetGroundedState(true);
            }
        }
    }

    protected void SetGroundedState(bool input)
    {
        // Runs only on the change from airborne to grounded.
        if (!isGrounded & input)
        {
            if (!IsDead)
            {
                // A dynamic body with an agent means it landed from a knock-off, so control goes
                // back to the agent with a FallToGround stagger.
                if (m_NavMeshAgent && !m_Rigidbody.isKinematic)
                {
                    if (knockOff)
                        gameObject.layer = originLayer;
                    m_Rigidbody.isKinematic = true;
                    m_NavMeshAgent.enabled = true;
                    stiff = true;
                    m_Animator.SetTrigger("FallToGround");
                }

                if (!isControlled)
                    ControlledRecoverEvent?.Invoke();
            }
            // knockOff is cleared on every landing, dead or alive.
            knockOff = false;
        }
        isGrounded = input;
    }
    #endregion

    #region Common Damage
    public void TakeDamage(float damage, float knockOffPower = 0)
    {
        // A positive power launches; a negative power launches only if already airborne from a
        // knock-off, using its absolute value. Otherwise the entity is staggered where it stands.
        if (knockOffPower > 0 || (knockOffPower < 0 && knockOff))
        {
            m_Animator.ResetTrigger("FallToGround");
            KnockOff(Mathf.Abs(knockOffPower));
            m_Animator.SetTrigger("KnockOff");
        }
        else
        {
            stiff = true;
            // YasuoProperty entities take the stagger but play no Hit animation and keep
            // attackStopping.
            if (!knockOff && !(this is YasuoProperty))
            {
                m_Animator.SetTrigger("Hit");
                m_Animator.SetInteger("HitAnim", Random.Range(1, 3));
            }
        }
        if(!(this is YasuoProperty))
            attackStopping = false;

        health = Mathf.Max(0, health - damage);

        if (health == 0)
        {
            // A dead entity is moved to layer 11.
            gameObject.layer = 11;
            m_Animator.SetTrigger("Die");
        }

        takeDamageEvent?.Invoke(damage);
    }

    void RecoverStiff()
    {
        // Reached through SendMessage from ArashiAnimState; a dead entity stays stiff.
        if (IsDead)
            return;
        stiff = false;

        if(!isControlled)
            ControlledRecoverEvent();
    }
    #endregion

    #region KO power
    public void KnockOff(float power)
    {
        groundCheckWakeTime = Time.time + 0.15f;
        gameObject.layer = 7;//overLap master's wall collider
        knockOff = true;
        // Kinematic is turned on and then off around disabling the agent, and the body ends up
        // dynamic with the upward speed added.
        m_Rigidbody.isKinematic = true;
        if (m_NavMeshAgent)
        {
            m_NavMeshAgent.enabled = false;
        }
        m_Rigidbody.isKinematic = false;
        m_Rigidbody.velocity += Vector3.up * power;
    }
    #endregion

    #region Voice Sound
    public void SetAndPlayVoiceSound(string soundName, int index = 0, bool cancleIfPlaying = true)
    {
        // With cancleIfPlaying false, a new clip cuts off the one playing.
        if (cancleIfPlaying && m_VoiceSource.isPlaying)
            return;

        m_VoiceSource.clip = SoundManager.GetSound(soundName, index);
        m_VoiceSource.Play();
    }
    #endregion

    #region Respawn
    /// <summary>
    /// Resets health, layer and knock-off state, but leaves stiff and coldTime_Attack as they are.
    /// </summary>
    public void Respawn()
    {
        gameObject.layer = originLayer;
        health = healthMax;
        coldTime_YasuoE = 0.0f;

        attackStopping = false;
        knockOff = false;
    }
    #endregion

    #region Treatment
    public void Heal(float treatment)
    {
        // Healing is capped at healthMax, and a dead entity is not healed.
        if (!IsDead)
            health = Mathf.Min(healthMax, health + treatment);
    }
    #endregion
}
