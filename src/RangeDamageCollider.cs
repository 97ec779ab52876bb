/*
 * Deals damage once to each matching collider that enters its trigger during one activation. A
 * collider matches if its tag is in TargetTag, or any collider matches when the list is empty. A
 * first contact is recorded in HitInfo and reported to observers before any damage check. An
 * Entity that is not invincible then takes Damage and KnockOffPower, and an optional sound and hit
 * effect play at the target position or at the closest point on its collider. Enabling clears the
 * hit record and sound timer; disabling drops observers and Owner.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 范围伤害碰撞体
/// </summary>
public class RangeDamageCollider : CommonCollider
{
    public Entity Owner;

    public string[] TargetTag;

    [Header("伤害")]
    public DamageType DamageTriggerMode;    // 伤害模式(仅一次，冷却计时，冷却计数)

    public float Damage;    // 伤害数值

    public float KnockOffPower; // 击退值

    [Header("命中音效")]
    public bool HitAtPosition;  // 击中点取目标的位置

    public string HitSoundName;
    public bool OnceHitSound = true;
    public float hitSoundInterval = 0.3f;
    /// <summary>
    /// -1 means no hit sound has played since the last activation.
    /// </summary>
    private float lastPlaySoundTime = -1;

    [Header("命中特效")]
    public string HitEffectName;
    public HitEffectDirection HitEffectFaceTo = HitEffectDirection.VictimBackward;  // 击中特效朝向
    public int HitEffectIndex;
    public Vector3 HitEffectRotation;
    /// <summary>
    /// 存储命中记录, 包括碰撞体, 命中时间
    /// </summary>
    public class HurtCollider
    {
        public Collider collider { get; private set; }

        public float lastHitTime { get; private set; }

        public HurtCollider(Collider collider)
        {
            this.collider = collider;
            lastHitTime = Time.time;    // 自动记录命中时间
        }
    }

    // 伤害计数方式
    [System.Serializable]
    public enum DamageType
    {
        Once,       // 单次
        Interval,   // 范围命中冷却
        Count,      // 范围命中次数
        IntervalForEveyTarget   // 所有命中目标拥有不同的冷却
    }

    [System.Serializable]
    public enum HitEffectDirection
    {
        Zero,           // 不改变
        VictimBackward, // 与受动间的连接的反方向
        VictimForward,  // 与受动间的连接的朝向
    }

    #region 命中记录
    public delegate void DamageEvent(Collider collider);
    public event DamageEvent DamageEventObservers;
    /// <summary>
    /// Cleared on every enable, so a given collider is hit at most once per activation.
    /// </summary>
    private List<HurtCollider> HitInfo = new List<HurtCollider>();

    protected override void OnEnable()
    {
        base.OnEnable();
        lastPlaySoundTime = -1;
        HitInfo.Clear();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clearing on disable means subscribers only hear the hits from the activation they
        // subscribed for.
        DamageEventObservers = null;
        Owner = null;
    }
    #endregion

    /// <summary>
    /// 触发碰撞检测，并进行对应伤害计数
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (IsFitTag(other))
        {
            // Colliders are matched by reference, so two colliders on one target count as two
            // separate hits.
            if (HitInfo.Find(x => x.collider == other) == null) // 并未命中过该目标
            {
                HitInfo.Add(new HurtCollider(other));

                // Observers hear every first contact with a matching collider, including colliders
                // with no Entity or with an invincible one.
                DamageEventObservers?.Invoke(other);

                // A matching collider without an Entity, such as the ground under an empty tag
                // list, takes no damage.
                Entity entity = other.GetComponent<Entity>();
                if (!entity || entity.invincible)
                    return;
                entity.TakeDamage(Damage, KnockOffPower);    // 进行伤害处理

                Vector3 hitPoint = other.transform.position;
                // Otherwise the point is the spot on the target's collider closest to this
                // object's position.
                if (!HitAtPosition)     // 击中点为碰撞体最近点
                    hitPoint = other.ClosestPoint(transform.position);

                if (HitSoundName.Length != 0)   // 存在命中音效的情况
                {
                    // With OnceHitSound the sound plays only on the first hit of an activation;
                    // otherwise it plays at most once every hitSoundInterval seconds.
                    if ((!OnceHitSound && lastPlaySoundTime + hitSoundInterval < Time.time)
                    || (OnceHitSound && lastPlaySoundTime == -1))
                    {
                        SoundManager.PlaySound(HitSoundName, hitPoint);
                        lastPlaySoundTime = Time.time;
                    }
                }

                if (HitEffectName.Length != 0)
                {
                    // The effect is spawned inactive so that its facing can be set before
                    // SetActive below.
                    GameObject hitEffect = EffectManager.PlayWorldEffect(HitEffectName, HitEffectIndex, hitPoint, Vector3.zero, false);
                    if (HitEffectFaceTo != HitEffectDirection.Zero)
                    {
                        // The direction from this collider to the hit point, flattened onto the
                        // plane perpendicular to this object's up axis.
                        Vector3 toVictimDirec = Vector3.ProjectOnPlane((hitPoint - transform.position).normalized, transform.up);
                        if (toVictimDirec == Vector3.zero)
                            toVictimDirec = transform.forward;  // 防止出现零向量

                        if (HitEffectFaceTo == HitEffectDirection.VictimBackward)
                            hitEffect.transform.forward = toVictimDirec;
                        else
                            hitEffect.transform.forward = -toVictimDirec;

                        // The extra rotation is added as Euler angles after the facing is set, and
                        // only when a facing is chosen.
                        hitEffect.transform.eulerAngles += HitEffectRotation;
                    }
                    hitEffect.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// 判断与碰撞的物体其标签是否在合法范围
    /// </summary>
    /// <returns>是否引发伤害结算</returns>
    public bool IsFitTag(Component obj)
    {
        bool fit = false;

        if (TargetTag.Length == 0)       // 没有标记时允许任意碰撞到的目标
            fit = true;
        else                                // 存在标记时仅允许包含于标记内的目标
        {
            foreach (var tag in TargetTag)
                if (obj.CompareTag(tag))
                {
                    fit = true;
                    break;
                }
        }

        return fit;
    }
}
