/*
 * Drives a pooled melee enemy. Each Update first picks a state from the distance to the target:
 * run when far, walk, strafe in Alert, or Attack when a cooldown is ready. It then acts on that
 * state through the NavMeshAgent, by setting a destination or by setting agent.velocity directly.
 * Attack phases are advanced by messages from animation and ArashiAnimState: ComboAttackAnimEnter,
 * AttackColliderActive, ComboAttackFinish, DashAttackStart and DashAttackFinish. Entity events
 * halt movement on damage and resume strafing on recovery. Respawn scales health and cooldowns by
 * EnemyManager's wave, and Recycle returns the object to EnemyManager.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    public enum State {Alert, WalkToTarget, RunToTarget, Attack }
    public GameObject[] Decoration;
    private UnityEngine.AI.NavMeshAgent agent;
    private Entity entity;
    public Transform target;
    private State state;
    private Motion motion;
    private float motionChangeTime;
    public float fightDistance = 5;
    /// <summary>
    /// Both cooldowns are ready on the first use, because ColdTime starts expired.
    /// </summary>
    private ColdTime dashAttack_CD = new ColdTime(15);
    private ColdTime comboAttack_CD = new ColdTime(10);
    public bool dashAttack_Disable;

    private void Awake()
    {
        agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        entity = GetComponent<Entity>();
    }

    void Start()
    {
        state = State.WalkToTarget;

        // The subscriptions are made once in Start, not in Respawn, so a pooled enemy keeps them
        // across lives.
        entity.takeDamageEvent += Entity_TakeDamageEvent;
        entity.ControlledRecoverEvent += Entity_HitRecoverEvent;
    }

    public void Respawn()
    {
        target = GameObject.FindGameObjectWithTag("Player").transform;

        // Setting stiff makes isControlled true, which blocks the AI in Update until something
        // clears stiff.
        entity.stiff = true;
        entity.m_Animator.SetTrigger("Respawn");

        state = State.WalkToTarget;

        int wave = EnemyManager.instance.Wave;

        // Waves up to 5 never dash and leave the cooldown lengths as they were; the integer
        // Random.Range gives health 30 to 49.
        if (wave <= 5)
        {
            dashAttack_Disable = true;
            entity.healthMax = Random.Range(30, 50);
        }
        else if (wave <= 10)
        {
            // Only a roll of 0 of the three enables the dash, a 1 in 3 chance; dash cooldown
            // becomes 15 to 29 seconds and combo 5 to 14.
            dashAttack_Disable = Random.Range(0, 3) == 0 ? false : true;
            entity.healthMax = Random.Range(50, 80);
            dashAttack_CD.coldTime = Random.Range(15, 30);
            comboAttack_CD.coldTime = Random.Range(5, 15);
        }
        else
        {
            // Random.Range(0, 1) always returns 0, so the dash is always enabled after wave 10.
            dashAttack_Disable = Random.Range(0, 1) == 0 ? false : true;
            entity.healthMax = 100.0f;
            dashAttack_CD.coldTime = Random.Range(10, 20);
            comboAttack_CD.coldTime = Random.Range(5, 7);
        }

        entity.health = entity.healthMax;

        // Exactly one of Decoration 0 and 1 shows, and 2 and 3 each show half the time, so
        // Decoration needs at least four entries.
        if (Random.Range(0, 2) == 0)
        {
            Decoration[0].SetActive(true);
            Decoration[1].SetActive(false);
        }
        else
        {
            Decoration[0].SetActive(false);
            Decoration[1].SetActive(true);
        }

        Decoration[2].SetActive(Random.Range(0, 2) == 0);
        Decoration[3].SetActive(Random.Range(0, 2) == 0);
    }

    void Entity_HitRecoverEvent()
    {
        if (entity.IsDead)
            return;

        // Recovering while strafing in Alert picks a new strafe right away instead of keeping the
        // old one.
        if (state == State.Alert)
            RandomMotion();
    }

    void Entity_TakeDamageEvent(float damage)
    {
        // Any hit cancels the pending motion change, since -1 marks no timer, and stops the agent.
        motionChangeTime = -1.0f;
        agent.velocity = Vector3.zero;
        motion = Motion.Idle;
        entity.m_Animator.SetInteger("MoveDirection", 0);
        if (entity.IsDead)
        {
            agent.enabled = false;
            // The integer Random.Range picks a death animation index from 0 to 3.
            entity.m_Animator.SetFloat("DeadAnim", Random.Range(0, 4));
            entity.SetAndPlayVoiceSound("ArashiV_Die", -1, false);
            //Death Reward
            if (Random.Range(0, 10) == 0)
                DropHealItem();

            Invoke("Recycle", 5.0f);
        }
        else
        {
            entity.SetAndPlayVoiceSound("ArashiV_Hurt", -1, false);
        }
    }

    void DropHealItem()
    {
        GameObject healItem = EffectManager.GetEffect("Item", 2);
        RaycastHit hitInfo;
        // The ray starts 3 units up and searches 30 units down against layer 6 only, to find the
        // ground under the enemy.
        Physics.Raycast(transform.position + Vector3.up * 3, Vector3.down, out hitInfo, 30, 1 << 6);
        healItem.transform.position = hitInfo.point;
        healItem.SetActive(true);
    }

    public void Recycle()
    {
        agent.enabled = false;
        entity.m_Rigidbody.isKinematic = false;
        // Cancelling covers a direct call to Recycle before the 5 second death timer fires, so the
        // enemy is not recycled twice.
        CancelInvoke("Recycle");
        EnemyManager.Recycle(gameObject);
    }

    void Update()
    {
        if (this.entity.IsDead)
            return;

        // Nothing is decided while the entity is staggered, knocked off or mid-attack.
        if (target != null && (!entity.isControlled && !entity.attackStopping))
        {
            float distance = Vector3.Distance(target.position, transform.position);
            // With fightDistance 5, beyond 7.5 runs, between 6.25 and 7.5 walks but only when
            // coming from Alert, and 6.25 or closer attacks or strafes.
            if (distance > fightDistance * 1.5f)
            {
                if (state != State.RunToTarget)
                {
                    state = State.RunToTarget;
                    motionChangeTime = -1.0f;
                    entity.m_Animator.SetInteger("MoveDirection", (int)Motion.Forward);
                    entity.m_Animator.SetTrigger("Sprint");
                    motion = Motion.Forward;
                }
            }
            else if (distance > fightDistance * 1.25f)
            {
                if (state == State.Alert)
                {
                    motionChangeTime = -1.0f;
                    entity.m_Animator.SetInteger("MoveDirection", (int)Motion.Forward);
                    entity.m_Animator.SetTrigger("Move");
                    state = State.WalkToTarget;
                }
            }
            else
            {
                if (IsAnyAttackReady())
                {
                    motionChangeTime = -1.0f;
                    entity.m_Animator.SetTrigger("Move");
                    entity.m_Animator.SetInteger("MoveDirection", (int)Motion.Forward);
                    state = State.Attack;
                }
                else if (
                    (state == State.Attack && !entity.attackStopping) ||
                    (state==State.WalkToTarget || (state == State.RunToTarget && distance <= fightDistance*0.8f))
                    )
                {
                    state = State.Alert;
                    RandomMotion();
                }
            }

            switch (state)
            {
                case State.Alert:
                    LookAtTarget();
                    // With fightDistance 5, the enemy backs away once closer than 3 units, and
                    // stops backing away at 4, so it does not flicker at one boundary.
                    if(distance<fightDistance*0.6f)
                    {
                        if( motion!=Motion.Backward)
                        {
                            motionChangeTime = -1.0f;
                            motion = Motion.Backward;
                            entity.m_Animator.SetInteger("MoveDirection", (int)Motion.Backward);
                            entity.m_Animator.SetTrigger("Move");
                        }
                    }
                    else
                    if (distance >= fightDistance * 0.8f && motion == Motion.Backward)
                    {
                        motion = Motion.Idle;
                        RandomMotion();
                    }

                    if (motionChangeTime != -1.0f && Time.time>motionChangeTime)
                        RandomMotion();

                    // While in Alert the agent is steered by velocity in the enemy's own local
                    // directions, not by a path.
                    switch (motion)
                    {
                        case Motion.Idle:
                            agent.velocity = Vector3.zero;
                            break;
                        case Motion.Forward:
                            agent.velocity = transform.TransformDirection(Vector3.forward) * entity.moveSpeed;
                            break;
                        case Motion.Backward:
                            agent.velocity = transform.TransformDirection(Vector3.back) * entity.moveSpeed;
                            break;
                        case Motion.Left:
                            agent.velocity = transform.TransformDirection(Vector3.left) * entity.moveSpeed;
                            break;
                        case Motion.Right:
                            agent.velocity = transform.TransformDirection(Vector3.right) * entity.moveSpeed;
                            break;
                    }
                    break;
                case State.WalkToTarget:
                    agent.speed = entity.moveSpeed * 0.5f;
                    CloseToTarget(fightDistance);
                    break;
                case State.RunToTarget:
                    agent.speed = entity.moveSpeed;
                    CloseToTarget(fightDistance * 0.8f);
                    break;
                case State.Attack:
                    agent.speed = entity.moveSpeed;
                    // An attack waits for the previous one to end and for Entity's shared attack
                    // cooldown to tick down to 0.
                    if (!entity.attackStopping&&entity.coldTime_Attack==0)
                    {
                        // The dash comes first when it is allowed and ready; the enemy closes to 4
                        // units before dashing and to 3 before a combo.
                        if (!dashAttack_Disable && dashAttack_CD.GetRestTime() == 0)
                        {
                            if (distance > 4)
                            {
                                CloseToTarget(4);
                            }
                            else
                            {
                                // After a dash the shared cooldown is 1 second; UseComboAttack
                                // sets 3.
                                entity.coldTime_Attack = 1.0f;
                                UseDashAttack();
                            }
                        }
                        else if (comboAttack_CD.GetRestTime() == 0)
                        {
                            if (distance > 3)
                            {
                                CloseToTarget(3);
                            }
                            else
                            {
                                UseComboAttack();
                            }
                        }
                    }
                    break;
            }
        }
    }

    public void CloseToTarget(float stopDistance)
    {
        // The agent is off during a dash and while knocked off, so no destination is set then.
        if (agent.enabled && !entity.isControlled)
        {
            agent.stoppingDistance = stopDistance;
            agent.destination = target.position;
        }
    }

    enum Motion { Idle, Forward, Backward, Left, Right }

    void RandomMotion()
    {
        if (target == null)
            return;

        if (motion == Motion.Idle)
        {
            // The integer Random.Range(3, 5) yields 3 or 4, which is Left or Right. From Idle the
            // next motion is always a strafe; otherwise it is Idle half the time.
            motion = (Motion)Random.Range(3, 5);
        }
        else
        {
            motion = (Random.Range(0, 2) == 0 ? Motion.Idle : (Motion)Random.Range(3, 5));
        }

        // MoveDirection receives the Motion value as an integer, so the animator's values must
        // follow the enum's order.
        entity.m_Animator.SetInteger("MoveDirection", (int)motion);
        if (motion != Motion.Idle)
        {
            entity.m_Animator.SetTrigger("Move");
            // A strafe lasts 1.5 to 3.5 seconds and an idle 1 to 2 seconds before Update calls
            // RandomMotion again.
            motionChangeTime = Time.time + Random.Range(1.5f, 3.5f);
        }
        else
        {
            agent.velocity = Vector3.zero;
            motionChangeTime = Time.time + Random.Range(1.0f, 2.0f);
        }
    }

    void UseComboAttack()
    {
        comboAttack_CD.StartCold();
        agent.velocity = Vector3.zero;
        // attackStopping stays true until ComboAttackFinish, which ArashiAnimState sends when
        // LightAttk3 exits.
        entity.attackStopping = true;
        entity.coldTime_Attack = 3;
        entity.m_Animator.SetTrigger("Attack");
    }

    void ComboAttackAnimEnter()
    {
        LookAtTarget();
        entity.SetAndPlayVoiceSound("ArashiV_A", Random.Range(0, 3), false);
    }

    void AttackColliderActive(int combo)
    {
        // The 1-based combo number becomes a 0-based index for both the collider and the effect.
        ColliderManager.PlaceChildCollider("Arashi_A", combo - 1, transform, true);
        SoundManager.PlaySound("ArashiSE_A", transform.position + Vector3.up, -1);
        EffectManager.PlayAttachedEffect("Arashi", combo - 1, transform, true);
    }

    void ComboAttackFinish()
    {
        entity.attackStopping = false;
    }

    void UseDashAttack()
    {
        dashAttack_CD.StartCold();
        entity.attackStopping = true;
        agent.velocity = Vector3.zero;
        // The agent stays disabled during the dash until DashAttackFinish enables it again.
        agent.enabled = false;
        LookAtTarget();
        entity.m_Animator.SetTrigger("DashAttack");
        entity.SetAndPlayVoiceSound("ArashiV_DashSlash", 0, false);
    }

    void DashAttackStart()
    {
        LookAtTarget();
        // Layer 7 lasts for the dash, and DashAttackFinish puts back originLayer.
        gameObject.layer = 7;
        entity.SetAndPlayVoiceSound("ArashiV_DashSlash", Random.Range(1, 3), false);
        ColliderManager.PlaceChildCollider("Arashi_A", 4, transform, true);
        EffectManager.PlayChildEffect("Arashi", 3, transform, true);
    }

    void DashAttackFinish()
    {
        if (entity.IsDead)
            return;

        // A knocked-off enemy is left alone here, because Entity.SetGroundedState re-enables the
        // agent on landing.
        if (entity.attackStopping || (entity.stiff && !entity.knockOff))
        {
            agent.velocity = Vector3.zero;
            entity.attackStopping = false;
            gameObject.layer = entity.originLayer;
            agent.enabled = true;
        }
    }

    /// <summary>
    /// Checks the same conditions as the Attack branch of Update, so entering Attack always has an
    /// attack available.
    /// </summary>
    bool IsAnyAttackReady()
    {
        bool result = false;
        if (!dashAttack_Disable && dashAttack_CD.GetRestTime() == 0)
            result = true;

        if (comboAttack_CD.GetRestTime() == 0)
            result = true;

        return result;
    }

    void LookAtTarget()
    {
        if (target != null)
        {
            Vector3 direction = Vector3.ProjectOnPlane((target.position - transform.position).normalized, Vector3.up);
            // The flattened direction is zero when the target is straight above or below, and a
            // zero forward is skipped.
            if (direction != Vector3.zero)
            {
                transform.forward = direction;
            }
        }
    }
}
