/*
 * Drives the player hero: it reads keyboard and mouse input each frame, turns it into a facing and
 * an acceleration factor, and writes the rigidbody velocity from them on each physics step.
 * Attacks and the four skills are gated on cooldowns and on shared flags kept on YasuoProperty
 * (attackStopping, E_Lock, E_Dashing, R_Releasing). The methods here set those flags on cast and
 * clear them when the action ends. Hit colliders and effects come from ColliderManager and
 * EffectManager, and every hit feeds the combo counter and the enemy health bar. Game start,
 * death, restart and respawn are also run here, and EnemyManager is told of each through
 * SendMessage.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class YasuoController : MonoBehaviour
{
    public YasuoProperty property { get; private set; }
    /// <summary>
    /// Caches the starting rotation so movement has a facing before any input, and subscribes to
    /// damage so that death is handled as soon as it happens.
    /// </summary>
    private void Awake()
    {
        targetRotation = transform.rotation;
        property = GetComponent<YasuoProperty>();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        property.takeDamageEvent += Property_takeDamageEvent;
    }
    public Transform E_DirectionCheck;
    public AudioSource gameReadyMusic;
    public GameObject introduction;
    public GameObject gameOverText;
    public RangeDamageCollider m_E_DamageCollider;
    /// <summary>
    /// Scratch list for R targeting; it is filled, sorted and cleared within one key press, so no
    /// hits carry over.
    /// </summary>
    private List<RaycastHit> R_TargetList = new List<RaycastHit>();
    /// <summary>
    /// Voice pickers for the basic attack, Q and E; each Get result is passed on as the voice
    /// index.
    /// </summary>
    private FixedRandom A_VoiceRandom = new FixedRandom(0, 7);
    private FixedRandom Q_VoiceRandom = new FixedRandom(0, 5);
    private FixedRandom E_VoiceRandom = new FixedRandom(0, 3);
    /// <summary>
    /// Puts the hero back into the pre-game state: cooldowns refreshed, control off, spawn pose,
    /// fixed camera angles, camera rotation locked and the ready music playing. Because gameStart
    /// is false, the next key press starts the game again through ButtonCheck.
    /// </summary>
    private void Respawn()
    {
        property.Respawn();
        property.Q_ColdTime.RefreshColdTime();
        property.W_ColdTime.RefreshColdTime();
        property.E_ColdTime.RefreshColdTime();
        property.R_ColdTime.RefreshColdTime();
        gameStart = false;
        canControl = false;
        property.m_Animator.SetTrigger("Respawn");
        transform.position = spawnPoint;
        transform.eulerAngles = spawnEuler;
        CameraManager.instance.X_Axis_Value = 100f;
        CameraManager.instance.Y_Axis_Value = 0.8f;
        CameraManager.instance.SetRotationDisabled(true);
        gameReadyMusic.Play();
    }
    private void Start()
    {
        Respawn();
    }
    /// <summary>
    /// This is the only place that switches control on. Between the start key and this call,
    /// ButtonCheck returns before it reads movement or skills.
    /// </summary>
    private void DanceOutAnimExit()
    {
        canControl = true;
    }
    /// <summary>
    /// Acts only on damage that leaves the hero dead. It stops movement, opens a one-second wait
    /// before Return may restart, clears the Q stacks and shows the game-over text.
    /// </summary>
    private void Property_takeDamageEvent(float damage)
    {
        if (property.IsDead)
        {
            AccelerationState = 0;
            gameOverWaitTime = Time.time + 1f;
            property.SetAndPlayVoiceSound("Yasuo0V_Die", -1, false);
            property.UseLayer();
            EnemyManager.instance.SendMessage("GameOver");
            gameOverText.SetActive(true);
        }
    }
    /// <summary>
    /// Accumulated fall velocity; it grows by Physics.gravity on each physics step while airborne
    /// and is zeroed on the ground.
    /// </summary>
    private Vector3 Gravity;
    /// <summary>
    /// Input direction from WASD, with each axis -1, 0 or 1. Opposite keys held together give 0,
    /// and the value is forced to zero while airborne.
    /// </summary>
    private Vector2Int moveState;
    /// <summary>
    /// Run factor that multiplies moveSpeed. It eases toward 1 while moving and toward 0 when
    /// stopping, and attacks, skills and death set it directly.
    /// </summary>
    private float AccelerationState;
    /// <summary>
    /// Facing the hero turns toward while moving. Skills snap to it, and it keeps its last value
    /// when there is no input.
    /// </summary>
    private Quaternion targetRotation;
    Vector3 spawnPoint = new Vector3(36.88f, 0.3f, 29.484f);
    Vector3 spawnEuler = new Vector3(0f, 147f, 0f);
    public bool gameStart;
    public bool canControl;
    /// <summary>
    /// Time.time after which Return may restart the game.
    /// </summary>
    float gameOverWaitTime;
    /// <summary>
    /// Animator parameters are pushed before input is read, so they show the previous frame's
    /// state. The E end check runs after input, so a Q queued this frame can join a dash that ends
    /// this frame.
    /// </summary>
    private void Update()
    {
        AnimatorUpdate();
        ButtonCheck();
        SkillE_EndCheck();
    }
    /// <summary>
    /// Velocity is rebuilt from scratch on every physics step, so any other write to the rigidbody
    /// velocity lasts only one step. Example: moveSpeed 6 at AccelerationState 0.5 gives 3 units
    /// per second forward, plus E_DashSpeed while dashing.
    /// </summary>
    private void FixedUpdate()
    {
        if (property.isGrounded)
        {
            Gravity = Vector3.zero;
        }
        else
        {
            Gravity += Physics.gravity * Time.fixedDeltaTime;
        }
        Vector3 velocity = Vector3.zero;
        if (AccelerationState != 0)
        {
            velocity += transform.forward * property.moveSpeed * AccelerationState;
        }
        if (property.E_Dashing)
        {
            velocity += transform.forward * property.E_DashSpeed;
        }
        // When ground lies within one unit below on mask 64, the move is projected onto the ground
        // plane so it follows slopes; gravity is added unprojected.
        if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 1f, 64))
        {
            property.m_Rigidbody.velocity = Vector3.ProjectOnPlane(velocity, hit.normal) + Gravity;
        }
        else
        {
            property.m_Rigidbody.velocity = velocity + Gravity;
        }
    }
    private void ButtonCheck()
    {
        // Any key starts the game, unlocks camera rotation and tells the enemies, but control
        // still waits for DanceOutAnimExit.
        if (!gameStart && Input.anyKeyDown)
        {
            gameStart = true;
            property.m_Animator.SetTrigger("GameStart");
            CameraManager.instance.SetRotationDisabled(false);
            gameReadyMusic.Stop();
            EnemyManager.instance.SendMessage("GameStart");
            introduction.SetActive(false);
            Debug.Log("游戏开始");
        }
        // Respawn runs after the start check above, so the Return press that restarts the game is
        // not also read as the start key; the player must press again.
        if (property.IsDead && Time.time > gameOverWaitTime && Input.GetKeyDown(KeyCode.Return))
        {
            gameOverText.SetActive(false);
            EnemyManager.instance.SendMessage("GameRestart");
            Respawn();
            Debug.Log("游戏准备重新开始");
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
        // Escape and restart still work while dead or before control is given; everything below
        // needs a live, controllable hero.
        if (property.IsDead || !canControl)
        {
            return;
        }
        if (property.isGrounded)
        {
            if (Input.GetKey(KeyCode.W) && !Input.GetKey(KeyCode.S))
            {
                moveState.y = 1;
            }
            else if (Input.GetKey(KeyCode.S) && !Input.GetKey(KeyCode.W))
            {
                moveState.y = -1;
            }
            else
            {
                moveState.y = 0;
            }
            if (Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D))
            {
                moveState.x = -1;
            }
            else if (Input.GetKey(KeyCode.D) && !Input.GetKey(KeyCode.A))
            {
                moveState.x = 1;
            }
            else
            {
                moveState.x = 0;
            }
        }
        else
        {
            // Keys are ignored in the air. The easing below runs only on the ground, so
            // AccelerationState keeps its value and the hero keeps its speed while airborne.
            moveState = Vector2Int.zero;
        }
        // Camera yaw; all facings below are measured from it.
        Quaternion cameraEuler = Quaternion.Euler(0, CameraManager.instance.X_Axis_Value, 0);
        if (moveState.x != 0 || moveState.y != 0)
        {
            if (property.isGrounded)
            {
                // While an action holds attackStopping, even held movement keys slow the hero at
                // the stopping rate.
                if (!property.attackStopping)
                {
                    AccelerationState = Mathf.Lerp(AccelerationState, 1, Time.deltaTime * 10);
                }
                else
                {
                    AccelerationState = Mathf.Lerp(AccelerationState, 0, Time.deltaTime * 5);
                }
            }
            // Facing offsets from the camera yaw: sideways alone gives ±90, forward diagonals ±45,
            // and backward mirrors around 180. Example: S with D gives 180 − 45 = 135, back and to
            // the right.
            if (moveState.x != 0 && moveState.y == 0)
            {
                targetRotation = cameraEuler * Quaternion.Euler(0, moveState.x * 90f, 0);
            }
            else
            {
                if (moveState.y == 1)
                {
                    targetRotation = cameraEuler * Quaternion.Euler(0, moveState.x * 45f, 0);
                }
                else
                {
                    targetRotation = cameraEuler * Quaternion.Euler(0, 180 - (moveState.x * 45f), 0);
                }
            }
        }
        else if (property.isGrounded)
        {
            AccelerationState = Mathf.Lerp(AccelerationState, 0, Time.deltaTime * 5);
        }
        // Turn rate scales with AccelerationState, so the hero turns slowly when starting off and
        // not at all at 0, as right after an attack.
        if (AccelerationState > 0)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * AccelerationState * 7.5f);
        }
        if (property.isGrounded)
        {
            // Holding the left button repeats attacks each time coldTime_Attack is back at exactly
            // zero and no action holds attackStopping.
            if (Input.GetMouseButton(0) && property.coldTime_Attack == 0 && !property.attackStopping)
            {
                Attack();
            }
            // Q does not check attackStopping. During an E dash the press is stored in E_LinkQ,
            // and SkillE_EndCheck casts it when the dash ends.
            if (Input.GetMouseButtonDown(1) && !property.R_Releasing && property.Q_ColdTime.GetRestTime() == 0)
            {
                if (!property.E_Dashing)
                {
                    UseSkillQ();
                }
                else
                {
                    property.E_LinkQ = true;
                }
            }
            // The Q key casts the W skill; it is refused during R and during an E dash.
            if (Input.GetKeyDown(KeyCode.Q) && !property.R_Releasing && property.W_ColdTime.GetRestTime() == 0 && !property.E_Dashing)
            {
                UseSkillW();
            }
            // E also needs E_Lock clear; attacks hold E_Lock until SkillEUnlock or AttackFinish.
            if (property.E_ColdTime.GetRestTime() == 0 && !property.E_Lock && !property.R_Releasing && Input.GetKeyDown(KeyCode.Space))
            {
                // Dash direction is the input facing, or the camera yaw when there is no input.
                // E_DirectionCheck is turned to match, so the box offset rotates with it.
                Quaternion rotation = targetRotation;
                if (moveState == Vector2Int.zero)
                {
                    rotation = cameraEuler;
                }
                E_DirectionCheck.rotation = rotation;
                // The box centre sits 2 up and 3 ahead of the checker, with half extents 2, 2, 3,
                // on mask 256. Every collider found is expected to carry an Entity.
                Collider[] colliders = Physics.OverlapBox(E_DirectionCheck.position + E_DirectionCheck.TransformDirection(YasuoProperty.E_BoundPosOffset), YasuoProperty.E_BoundSize, rotation, 256);
                Entity target = null;
                float targetEnsureDistance = 999999f;
                foreach (Collider collider in colliders)
                {
                    Entity entity = collider.GetComponent<Entity>();
                    // Entities with coldTime_YasuoE above zero are skipped, and the nearest of the
                    // rest wins. If none remain, UseSkillE dashes with no target.
                    if (entity.coldTime_YasuoE == 0)
                    {
                        float distance = Vector3.Distance(transform.position, entity.transform.position);
                        if (distance < targetEnsureDistance)
                        {
                            target = entity;
                            targetEnsureDistance = distance;
                        }
                    }
                }
                UseSkillE(target);
            }
            if (Input.GetKeyDown(KeyCode.R) && property.R_ColdTime.GetRestTime() == 0)
            {
                // Half extents 1.5, 2.5, 0.5, raised 2.5 and swept 35 units along the camera's
                // forward on mask 128. R is not blocked by attackStopping or by a running dash.
                RaycastHit[] results = Physics.BoxCastAll(transform.position + YasuoProperty.R_CheckBoxOffset, YasuoProperty.R_CheckBoxSize, (cameraEuler * Vector3.forward).normalized, cameraEuler, 35, 128);
                if (results.Length != 0)
                {
                    R_TargetList.AddRange(results);
                    // Hits are sorted nearest first by hit point, so the loop below picks the
                    // closest eligible enemy.
                    R_TargetList.Sort(delegate (RaycastHit x, RaycastHit y)
                    {
                        float distanceX = Vector3.Distance(x.point, transform.position);
                        float distanceY = Vector3.Distance(y.point, transform.position);
                        if (distanceX > distanceY) return 1;
                        else if (distanceX < distanceY) return -1;
                        else return 0;
                    });
                    foreach (RaycastHit result in R_TargetList)
                    {
                        // Only an enemy with knockOff set can be the target. If none qualifies,
                        // nothing is cast and the cooldown does not start.
                        if (result.collider.CompareTag("Enemy") && result.collider.GetComponent<Entity>().knockOff)
                        {
                            UseSkillR(result.transform);
                            break;
                        }
                    }
                    R_TargetList.Clear();
                }

            }
        }
    }
    /// <summary>
    /// AttackAnim cycles 1, 2, 3, 4, 1. It starts at 4, and Sheath sets it back to 4, so the chain
    /// restarts at 1. The animator receives the zero-based value, 0 to 3.
    /// </summary>
    private void Attack()
    {
        if (property.AttackAnim == 4)
        {
            property.AttackAnim = 1;
        }
        else
        {
            property.AttackAnim++;
        }
        property.coldTime_Attack = 0.5f;
        SetAttackStopping(true);
        AccelerationState = 0;
        if (moveState == Vector2Int.zero)
        {
            targetRotation = Quaternion.Euler(0, CameraManager.instance.X_Axis_Value, 0);
        }
        transform.rotation = targetRotation;
        property.m_Animator.SetFloat("AttackAnim", property.AttackAnim - 1);
        property.m_Animator.SetTrigger("Attack");
        SoundManager.PlaySound("Yasuo0SE_A", transform.position + Vector3.up, -1);
        property.SetAndPlayVoiceSound("Yasuo0V_A", A_VoiceRandom.Get(), true);
    }

    /// <summary>
    /// Spawns the hit collider and effect at index AttackAnim − 1, which matches the animation
    /// chosen in Attack.
    /// </summary>
    private void AttackColliderActive()
    {
        EffectManager.PlayAttachedEffect("Yasuo0_A", property.AttackAnim - 1, transform, true);
        GameObject go = ColliderManager.PlaceAttachedCollider("Yasuo_A", property.AttackAnim - 1, transform, false);
        RangeDamageCollider collider = go.GetComponent<RangeDamageCollider>();
        collider.Owner = property;
        collider.DamageEventObservers += new RangeDamageCollider.DamageEvent(Collider_DamageEventObservers);
        go.SetActive(true);
    }
    /// <summary>
    /// Here attackStopping and E_Lock are set together. SkillEUnlock can clear E_Lock alone so that
    /// E can cut an attack short.
    /// </summary>
    private void SetAttackStopping(bool input)
    {
        property.attackStopping = input;
        property.E_Lock = input;
    }
    /// <summary>
    /// stab true is the right-click cast. stab false is the dash-end Q from SkillE_EndCheck, which
    /// uses targetRotation without the camera-yaw fallback. At two stacks, both forms spend the
    /// stacks.
    /// </summary>
    private void UseSkillQ(bool stab = true)
    {
        property.m_SkillHud[0].StartCold(property.Q_ColdTime);
        property.Q_ColdTime.StartCold();
        SetAttackStopping(true);
        // Allows one stack per cast, because SkillQ_Hit grants a stack only on the first hit.
        property.GetLayerInThisQ = false;
        AccelerationState = 0;
        if (moveState == Vector2Int.zero & stab)
        {
            targetRotation = Quaternion.Euler(0, CameraManager.instance.X_Axis_Value, 0);
        }
        transform.rotation = targetRotation;
        if (stab)
        {
            // Below two stacks, the stab's hit collider comes from YasuoQColliderActive, which
            // grants a stack on a hit.
            if (property.Q_Layer != 2)
            {
                property.m_Animator.SetTrigger("SkillQ");
                SoundManager.PlayChildSound("Yasuo0SE_Q", transform, Vector3.up, -1);
                property.SetAndPlayVoiceSound("Yasuo0V_Q", Q_VoiceRandom.Get(), false);
                property.Q_Effect.Play();
            }
            else
            {
                // At two stacks the stacks are spent, and a tornado effect flies forward at 12.5
                // units per second with its own collider; that collider grants no stack.
                property.UseLayer();
                property.m_Animator.SetTrigger("SkillQWindRelease");
                property.SetAndPlayVoiceSound("Yasuo0V_Q3", Random.Range(0, 2), false);
                SoundManager.PlayChildSound("Yasuo0SE_Q3", transform, Vector3.up, -1);
                GameObject go = EffectManager.GetEffect("Yasuo0_Q", 2);
                go.transform.forward = transform.forward;
                go.transform.position = transform.position;
                go.GetComponent<Rigidbody>().velocity = transform.forward * 12.5f;
                go.SetActive(true);
                SoundManager.PlayChildSound("Yasuo0SE_Tornado", go.transform, Vector3.zero, -1);
                GameObject go1 = ColliderManager.PlaceChildCollider("Yasuo_Q", 2, go.transform, false);
                RangeDamageCollider collider1 = go1.GetComponent<RangeDamageCollider>();
                collider1.Owner = property;
                collider1.DamageEventObservers += new RangeDamageCollider.DamageEvent(Collider_DamageEventObservers);
                go1.SetActive(true);
                GameObject go2 = EffectManager.GetEffect("Yasuo0_Q", 1);
                Transform rockTrans = go2.transform;
                // Sword-crack decal at Q3_SwordCrackPoint in the hero's frame, then rolled 85
                // degrees about its forward axis.
                DecalLauncher.Shoot(go2, transform.position + transform.TransformDirection(YasuoProperty.Q3_SwordCrackPoint), Vector3.down, transform.forward, 1.5f, false, 64);
                rockTrans.RotateAround(rockTrans.position, rockTrans.forward, 85f);
                go2.SetActive(true);
            }
        }
        else
        {
            property.m_Animator.SetTrigger("SkillEQ");
            EffectManager.PlayAttachedEffect("Yasuo0_Q", 4, transform, true);
            SoundManager.PlayChildSound("Yasuo0SE_EQ", transform, Vector3.up, -1);
            // The dash-end Q uses collider 3, which grants a stack. At two stacks it uses collider
            // 4, which spends the stacks instead.
            if (property.Q_Layer != 2)
            {
                YasuoEQColliderActive(false);
            }
            else
            {
                YasuoEQColliderActive(true);
                property.UseLayer();
                property.SetAndPlayVoiceSound("Yasuo0V_Q3", Random.Range(0, 2), false);
                EffectManager.PlayAttachedEffect("Yasuo0_Q", 5, transform, true);
                SoundManager.PlaySound("Yasuo0SE_Tornado", transform.position, -1);
            }
        }
    }
    /// <summary>
    /// Collider index follows the stack count, 0 or 1 for a normal stab. SkillQ_Hit is subscribed
    /// first, so a hit grants its stack before the combo is counted.
    /// </summary>
    public void YasuoQColliderActive()
    {
        GameObject go = ColliderManager.PlaceAttachedCollider("Yasuo_Q", property.Q_Layer, transform, false);
        RangeDamageCollider collider = go.GetComponent<RangeDamageCollider>();
        collider.Owner = property;
        collider.DamageEventObservers += new RangeDamageCollider.DamageEvent(property.SkillQ_Hit);
        collider.DamageEventObservers += new RangeDamageCollider.DamageEvent(Collider_DamageEventObservers);
        go.SetActive(true);
    }
    public void YasuoEQColliderActive(bool wind)
    {
        GameObject go = ColliderManager.PlaceAttachedCollider("Yasuo_Q", wind ? 4 : 3, transform, false);
        RangeDamageCollider collider = go.GetComponent<RangeDamageCollider>();
        collider.Owner = property;
        if (!wind)
        {
            collider.DamageEventObservers += new RangeDamageCollider.DamageEvent(property.SkillQ_Hit);
        }
        collider.DamageEventObservers += new RangeDamageCollider.DamageEvent(Collider_DamageEventObservers);
        go.SetActive(true);
    }
    /// <summary>
    /// Always faces the camera yaw, whatever the movement input.
    /// </summary>
    private void UseSkillW()
    {
        property.m_SkillHud[1].StartCold(property.W_ColdTime);
        property.W_ColdTime.StartCold();
        SetAttackStopping(true);
        AccelerationState = 0;
        targetRotation = Quaternion.Euler(0, CameraManager.instance.X_Axis_Value, 0);
        transform.rotation = targetRotation;
        property.m_Animator.SetTrigger("SkillW");
        property.SetAndPlayVoiceSound("Yasuo0V_W", -1, false);
        GameObject go = EffectManager.PlayAttachedEffect("Yasuo0_W", 0, transform, true);
        SoundManager.PlayChildSound("Yasuo0SE_W_Generate", transform, Vector3.zero, -1);
        SoundManager.PlayChildSound("Yasuo0SE_WindWall", go.transform, Vector3.zero, 0);
    }
    /// <summary>
    /// E_ColdTime is started with the dash length, which SkillE_EndCheck watches, and the dash
    /// damage collider lives just as long. AccelerationState is zeroed, so E_DashSpeed alone moves
    /// the hero.
    /// </summary>
    private void UseSkillE(Entity target = null)
    {
        property.m_SkillHud[2].StartCold(property.E_ColdTime);
        property.E_LinkQ = false;
        property.E_Dashing = true;
        SetAttackStopping(true);
        AccelerationState = 0f;
        // Layer 7 for the dash; SkillE_EndCheck or SkillR_Finish puts layer 3 back.
        gameObject.layer = 7;
        property.m_Animator.SetTrigger("SkillE_DashStart");
        property.E_ColdTime.StartCold(property.E_DashEndTime);
        m_E_DamageCollider.Life = property.E_DashEndTime;
        m_E_DamageCollider.DamageEventObservers += new RangeDamageCollider.DamageEvent(Collider_DamageEventObservers);
        m_E_DamageCollider.gameObject.SetActive(true);
        if (target)
        {
            // Marks the target so the next E search skips it while this value stays above zero.
            target.coldTime_YasuoE = 4;
            Vector3 direction = target.transform.position - transform.position;
            // Flattened so the dash stays level toward a target above or below.
            direction.y = 0;
            transform.rotation = Quaternion.LookRotation(direction.normalized, transform.up);
        }
        else
        {
            if (moveState == Vector2Int.zero)
            {
                targetRotation = Quaternion.Euler(0, CameraManager.instance.X_Axis_Value, 0);
            }
            transform.rotation = targetRotation;
        }
        SoundManager.PlayChildSound("Yasuo0SE_E", transform, Vector3.up, -1);
        property.SetAndPlayVoiceSound("Yasuo0V_E", E_VoiceRandom.Get(), true);
        property.E_Flash_Effect.Play();
        AfterImageLauncher afterImage = EffectManager.PlayChildEffect("Yasuo0_E", 1, transform, false).GetComponent<AfterImageLauncher>();
        afterImage.Origin = property.m_ModelRenderer;
        afterImage.Duration = property.E_DashEndTime;
        afterImage.gameObject.SetActive(true);
    }
    /// <summary>
    /// The dash ends once E_ColdTime no longer reports -1. If R is running or the hero is dead, the
    /// layer and attackStopping are left as they are.
    /// </summary>
    private void SkillE_EndCheck()
    {
        if (property.E_Dashing && property.E_ColdTime.GetRestTime() != -1)
        {
            property.E_Dashing = false;
            property.E_ColdTime.StartCold(0);
            if (!property.R_Releasing && !property.IsDead)
            {
                // Leaves the dash at full run speed instead of from a stop.
                AccelerationState = 1f;
                gameObject.layer = 3;
                if (property.E_LinkQ)
                {
                    UseSkillQ(false);
                }
                else
                {
                    SetAttackStopping(false);
                }
                property.E_LinkQ = false;
            }
        }
    }
    public void SkillEUnlock()
    {
        property.E_Lock = false;
    }
    private void UseSkillR(Transform target)
    {
        property.m_SkillHud[3].StartCold(property.R_ColdTime);
        property.R_ColdTime.StartCold();
        property.invincible = true;
        gameObject.layer = 7;
        SetAttackStopping(true);
        AccelerationState = 0;
        property.R_Releasing = true;
        // The direction is flattened onto the ground plane, and targetRotation follows it so
        // movement after R keeps this facing.
        Vector3 targetDirection = Vector3.ProjectOnPlane((target.position - transform.position).normalized, Vector3.up);
        transform.forward = targetDirection;
        targetRotation = transform.rotation;
        // Lands 2.5 units short of the target on its side, raycasting down from one unit above
        // onto mask 64. With no ground there, the hero stays where it stands.
        if (!Physics.Raycast(target.position - targetDirection * 2.5f + Vector3.up, Vector3.down, out RaycastHit hit, 128, 64))
            hit.point = transform.position;
        // Jumps of 7.5 units or more get an afterimage effect that travels from the old spot to
        // the landing point.
        if (Vector3.Distance(transform.position, hit.point) >= 7.5f)
        {
            GameObject go = EffectManager.GetEffect("Yasuo0_R", 0);
            SoundManager.PlayChildSound("Yasuo0SE_R_Dash", go.transform, Vector3.zero, -1);
            go.transform.position = transform.position;
            go.GetComponent<Yasuo_R_AfterImage>().targetPos = hit.point;
            go.SetActive(true);
        }
        // The hero moves at once; the afterimage only shows the path.
        transform.position = hit.point;
        property.m_Animator.SetTrigger("SkillR");
        property.SetAndPlayVoiceSound("Yasuo0V_R", -1, false);
        SoundManager.PlayChildSound("Yasuo0SE_R_Attack", transform, Vector3.up * 4.5f, -1);
        property.SkillRCamera.gameObject.SetActive(true);
        // Random.Range with ints excludes 4, so the camera animation is 1, 2 or 3.
        property.SkillRCamera.SetInteger("Anim", Random.Range(1, 4));
    }
    /// <summary>
    /// combo counts from 1: the collider index is combo − 1 and the effect index is combo. Combo 3
    /// adds the final sound and effects 4 and 5.
    /// </summary>
    void SkillRAttack(int combo)
    {
        GameObject go = ColliderManager.PlaceAttachedCollider("Yasuo_R", combo - 1, transform, false);
        RangeDamageCollider collider = go.GetComponent<RangeDamageCollider>();
        EffectManager.PlayChildEffect("Yasuo0_R", combo, transform, true);
        collider.Owner = property;
        collider.DamageEventObservers += new RangeDamageCollider.DamageEvent(Collider_DamageEventObservers);
        go.SetActive(true);
        if (combo == 3)
        {
            SoundManager.PlayChildSound("Yasuo0SE_R_Final", transform, Vector3.up * 5f, -1);
            EffectManager.PlayAttachedEffect("Yasuo0_R", 4, transform, true);
            EffectManager.PlayAttachedEffect("Yasuo0_R", 5, transform, true);
        }
    }
    /// <summary>
    /// Undoes what UseSkillR set. Until it runs, the hero stays invincible, and Q, W and E stay
    /// blocked by R_Releasing.
    /// </summary>
    private void SkillR_Finish()
    {
        property.invincible = false;
        gameObject.layer = 3;
        SetAttackStopping(false);
        property.R_Releasing = false;
        property.SkillRCamera.gameObject.SetActive(false);
    }
    private void AnimatorUpdate()
    {
        property.m_Animator.SetBool("Move", moveState.x != 0 || moveState.y != 0);
        property.m_Animator.SetFloat("AccelState", AccelerationState);
        property.m_Animator.SetBool("AttackStopping", property.attackStopping);
    }
    /// <summary>
    /// Ends a basic attack or skill hold by clearing attackStopping and E_Lock, so movement eases
    /// back toward full speed.
    /// </summary>
    public void AttackFinish()
    {
        SetAttackStopping(false);
        SkillEUnlock();
    }
    /// <summary>
    /// Resets the attack chain so the next attack is the first again.
    /// </summary>
    public void Sheath()
    {
        SoundManager.PlayChildSound("Yasuo0SE_Sheath", property.SheathPoint.parent, Vector3.zero, -1);
        property.AttackAnim = 4;
    }

    /// <summary>
    /// Every hit from any of the hero's colliders adds to the combo, and enemy hits also add the
    /// enemy to the health bar.
    /// </summary>
    private void Collider_DamageEventObservers(Collider collider)
    {
        Hud_Combo.AddCombo();
        if (collider.gameObject.CompareTag("Enemy"))
        {
            Hud_EnemyHealthBar.Add(collider.GetComponent<Entity>());
        }
    }
}
