/*
 * Holds the hero's skill state, cooldowns and effect handles, which YasuoController reads and
 * writes, and runs the Q stack counter. Stacks rise on Q hits and reach a charged state at two,
 * with wind sound and particles. They end six seconds after the last gain or when spent, and each
 * change is mirrored to the Q HUD slot. Every frame, after the Entity update, the stack count,
 * dash and R state go to the animator.
 */
using UnityEngine;
using DG.Tweening;

public class YasuoProperty : Entity
{
    void Start()
    {
        HavingWind.clip = SoundManager.GetSound("Yasuo0SE_Q3_Have", 0);
    }
    protected override void Update()
    {
        base.Update();
        UpdateAnimator();
    }
    private void UpdateAnimator()
    {
        m_Animator.SetInteger("LayerOfQ", Q_Layer);
        // A rest time of -1 is what marks the dash as running.
        m_Animator.SetBool("SkillE_Dashing", E_ColdTime.GetRestTime() == -1);
        m_Animator.SetBool("SkillR_Releasing", R_Releasing);
    }

    public int AttackAnim = 4;
    public ColdTime Q_ColdTime = new ColdTime(0.5f);
    public ColdTime W_ColdTime = new ColdTime(20);
    public DelayColdTime E_ColdTime = new DelayColdTime(0.1f);
    public float E_DashDistance = 4;
    /// <summary>
    /// Distance stays 4 while duration scales with moveSpeed, so E_DashSpeed = 4 / (moveSpeed ×
    /// 0.025) = 160 / moveSpeed. Example: moveSpeed 8 gives 0.2 and 20.
    /// </summary>
    public float E_DashEndTime => moveSpeed * 0.025f;
    public float E_DashSpeed
    {
        get
        {
            return E_DashDistance / E_DashEndTime;
        }
    }
    public ColdTime R_ColdTime = new ColdTime(60);

    public Transform SheathPoint;
    public ParticleSystem WindBlow_Effect;
    public ParticleSystem Q_Effect;
    public ParticleSystem E_Flash_Effect;
    public AudioSource HavingWind;
    public Hud_Skill[] m_SkillHud;

    #region --- Q~E ---
    public static readonly Vector3 Q3_SwordCrackPoint = new Vector3(-0.75f, 1, 0.5f);

    public void AddQLayer()
    {
        // Cancelling the pending expiry first makes each gain restart the six-second window.
        CancelInvoke("LostLayer");
        Q_Layer++;
        (m_SkillHud[0] as Hud_YasuoQ).SetLayer(Q_Layer);
        if (Q_Layer == 2)
        {
            SoundManager.PlayChildSound("Yasuo0SE_Q3_Get", transform, Vector3.zero, 0);
            HavingWind.volume = 1;
            HavingWind.Play();
            WindBlow_Effect.Play();
        }
        Invoke("LostLayer", 6);
    }
    public void LostLayer()
    {
        if (Q_Layer == 2)
        {
            // Fades the charged wind loop to silence over one second instead of cutting it off.
            DOTween.To(delegate () { return HavingWind.volume; }, delegate (float x) { HavingWind.volume = x; }, 0, 1);
            SoundManager.PlayChildSound("Yasuo0SE_Q3_Lost", transform, Vector3.zero, 0);
        }
        Q_Layer = 0;
        (m_SkillHud[0] as Hud_YasuoQ).SetLayer(Q_Layer);
        WindBlow_Effect.Stop();
    }
    /// <summary>
    /// Spends the stacks. Unlike LostLayer it plays no lost sound, and it leaves any pending expiry
    /// scheduled.
    /// </summary>
    public void UseLayer()
    {
        Q_Layer = 0;
        (m_SkillHud[0] as Hud_YasuoQ).SetLayer(Q_Layer);
        WindBlow_Effect.Stop();
        DOTween.To(delegate () { return HavingWind.volume; }, delegate (float x) { HavingWind.volume = x; }, 0, 1);
    }
    /// <summary>
    /// GetLayerInThisQ limits the gain to one stack per cast, however many colliders are hit.
    /// </summary>
    public void SkillQ_Hit(Collider collider)
    {
        if (!GetLayerInThisQ)
        {
            GetLayerInThisQ = true;
            AddQLayer();
        }
    }
    public int Q_Layer;
    [HideInInspector]
    public bool GetLayerInThisQ;
    public bool E_Dashing;
    [HideInInspector]
    public bool E_LinkQ;
    public bool E_Lock;
    public static readonly Vector3 E_BoundSize = new Vector3(2, 2, 3);
    public static readonly Vector3 E_BoundPosOffset = new Vector3(0, 2f, 3);
    #endregion
    #region --- R ---
    public static readonly Vector3 R_CheckBoxOffset = new Vector3(0, 2.5f, 0);
    public static readonly Vector3 R_CheckBoxSize = new Vector3(1.5f, 2.5f, 0.5f);
    public bool R_Releasing;
    public Animator SkillRCamera;
    #endregion
}
