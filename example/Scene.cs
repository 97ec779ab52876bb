/*
 * Builds the whole game scene in code and leaves handles to its key parts in public static fields
 * for the host to read. Build runs the parts in a fixed order: the HUD is built before the hero,
 * which needs its health bar, introduction, game-over text and skill HUDs. Every object made
 * through Root is recorded, and Build activates them in creation order, so the camera, sound,
 * effect and collider managers come up before the HUD, the hero and the enemy manager. Objects
 * made without a parent and not passed to Root, such as effects, damage boxes, the sound carrier,
 * the enemy health bar and the enemy, are left for managers to clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

/// <summary>
/// Builds the game's scene in code, as the scene and prefab assets would hold it: each object is
/// built inactive and its fields set, then the scene's objects are activated in order, so that
/// Awake finds them set. Prefabs stay inactive: only the managers clone them. Art is blank.
/// </summary>
public static class Scene
{
    /// <summary>
    /// These five fields stay null until Build has run.
    /// </summary>
    public static YasuoController Hero;
    public static Text Combo;
    public static Hud_Skill[] SkillHuds;
    public static Image QStage;
    public static Image HeroBar;

    /// <summary>
    /// Build activates these objects in list order, which is the order Root was called.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Decals each get their own Material copied from this one, while the after-image launcher
    /// shares it.
    /// </summary>
    static readonly Material BlankMaterial = new Material(Shader.Find("Blank"));
    /// <summary>
    /// Anchor for the camera position, the arrow shoot points and the enemy spawn points.
    /// </summary>
    static readonly Vector3 HeroSpawn = new Vector3(36.88f, 0.3f, 29.484f);

    public static void Build()
    {
        BuildCamera();
        GameObject ground = Root("Ground");
        ground.layer = 6;
        // A box 1 unit high centred at y = -0.5 has its top face at y = 0, which is where the
        // characters' capsules rest.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
        // The project's layer collision matrix: the dead (layer 11) are out of reach of the
        // damage colliders (layer 0).
        Physics.IgnoreLayerCollision(11, 0);
        BuildSounds();
        BuildEffects();
        BuildColliders();
        // Must run before BuildHero, which takes this bar and the two out objects, and which also
        // reads SkillHuds.
        Hud_HealthBar heroBar = BuildHud(out GameObject introduction, out GameObject gameOverText);
        BuildHero(heroBar, introduction, gameOverText);
        BuildEnemies();
        foreach (GameObject root in roots)
            root.SetActive(true);
    }

    /// <summary>
    /// A parentless node is deactivated at once; a child stays active itself but is inactive in the
    /// hierarchy until its root is activated. rect adds a RectTransform at creation, as UI objects
    /// need.
    /// </summary>
    static GameObject Node(string name, Transform parent = null, bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent == null)
            go.SetActive(false);
        else
            go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Root(string name, bool rect = false)
    {
        GameObject go = Node(name, null, rect);
        roots.Add(go);
        return go;
    }

    /// <summary>
    /// Calls make with 0 to count - 1 in order, so Many(4, i =&gt; Effect("Slash" + i)) gives
    /// Slash0 to Slash3.
    /// </summary>
    static T[] Many<T>(int count, Func<int, T> make)
    {
        return Enumerable.Range(0, count).Select(make).ToArray();
    }

    static void BuildCamera()
    {
        GameObject camera = Root("Main Camera");
        camera.tag = "MainCamera";
        // With the spawn point at (36.88, 0.3, 29.484), this puts the camera at (30.88, 5.3,
        // 23.484), behind the hero and above it.
        camera.transform.position = HeroSpawn + new Vector3(-6, 5, -6);
        camera.AddComponent<Camera>();
        GameObject rig = Root("CameraManager");
        Node("CM Brain", rig.transform).AddComponent<CinemachineBrain>();
        Node("CM FreeLook", rig.transform).AddComponent<CinemachineFreeLook>();
        rig.AddComponent<CameraManager>();
    }

    #region Sounds
    static AudioClip Clip(string name, float seconds = 1)
    {
        // A blank mono clip at 44100 Hz with the sample count truncated: 1 s gives 44100 samples,
        // and the 30 s GameReady clip gives 1,323,000.
        return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
    }

    /// <summary>
    /// Builds count clips named after the sound plus an index, so Sound("Yasuo0V_A", 8) gives
    /// Yasuo0V_A0 to Yasuo0V_A7. A passed data object keeps its own settings or subtype and only
    /// has its name and clips overwritten. This member and the other internal ones can be called
    /// from the Tests assembly named above.
    /// </summary>
    internal static SoundAssetList_SO.Sound Sound(string name, int count = 1, SoundData_SO data = null)
    {
        data = data ?? ScriptableObject.CreateInstance<SoundData_SO>();
        data.name = name;
        data.Clips = Many(count, i => Clip(name + i));
        return new SoundAssetList_SO.Sound { Name = name, Asset = data };
    }

    /// <summary>
    /// Parentless and outside roots, so it stays inactive; the SoundManager gets it as soundPrefab.
    /// </summary>
    internal static GameObject SoundCarrier()
    {
        GameObject prefab = Node("Sound");
        var carrier = prefab.AddComponent<SoundPrefab>();
        carrier.audioSource = prefab.AddComponent<AudioSource>();
        carrier._Type = RecyclableGameObject.Type.Sound;
        return prefab;
    }

    static void BuildSounds()
    {
        var windWall = ScriptableObject.CreateInstance<SoundData_SO>();
        windWall.AppearTime = 0.5f;
        windWall.LastTime = 2;
        windWall.FadeTime = 1;
        // CertainLife equals AppearTime + LastTime + FadeTime: 0.5 + 2 + 1 = 3.5.
        windWall.CertainLife = 3.5f;
        var list = ScriptableObject.CreateInstance<SoundAssetList_SO>();
        // Names set elsewhere in this file must appear here: ArrowBreakSE for the wind wall,
        // HealSE for the heal item, and the two hit sounds for SetDamage.
        list.List = new[]
        {
            Sound("Yasuo0SE_A"), Sound("Yasuo0SE_Q"), Sound("Yasuo0SE_Q3"), Sound("Yasuo0SE_Q3_Have"),
            Sound("Yasuo0SE_Q3_Get"), Sound("Yasuo0SE_Q3_Lost"), Sound("Yasuo0SE_Tornado"), Sound("Yasuo0SE_EQ"),
            Sound("Yasuo0SE_W_Generate"), Sound("Yasuo0SE_WindWall", 1, windWall), Sound("Yasuo0SE_E"),
            Sound("Yasuo0SE_R_Dash"), Sound("Yasuo0SE_R_Attack"), Sound("Yasuo0SE_R_Final"), Sound("Yasuo0SE_Sheath"),
            Sound("Yasuo0V_A", 8), Sound("Yasuo0V_Q", 6), Sound("Yasuo0V_Q3", 2), Sound("Yasuo0V_W"), Sound("Yasuo0V_E", 4),
            Sound("Yasuo0V_R"), Sound("Yasuo0V_Die"), Sound("ArashiV_Hurt"), Sound("ArashiV_Die"), Sound("ArashiV_A", 3),
            Sound("ArashiV_DashSlash", 3), Sound("ArashiSE_A"),
            Sound("Yasuo0SE_Hit", 1, ScriptableObject.CreateInstance<DecaySoundData_SO>()),
            Sound("ArashiSE_Hit", 1, ScriptableObject.CreateInstance<DecaySoundData_SO>()),
            Sound("HealSE"), Sound("ArrowBreakSE"),
        };
        var manager = Root("SoundManager").AddComponent<SoundManager>();
        manager.Tasks = list;
        manager.soundPrefab = SoundCarrier();
    }
    #endregion

    #region Effects
    /// <summary>
    /// Each call makes a new parentless node, so every pooled object is an inactive prefab with its
    /// pool type and Life set.
    /// </summary>
    static T Pooled<T>(string name, RecyclableGameObject.Type type, float life) where T : RecyclableGameObject
    {
        var pooled = Node(name).AddComponent<T>();
        pooled._Type = type;
        pooled.Life = life;
        return pooled;
    }

    static GameObject Effect(string name, float life = 0.5f)
    {
        return Pooled<CommonEffect>(name, RecyclableGameObject.Type.Effect, life).gameObject;
    }

    static GameObject Decal(string name)
    {
        var decal = Pooled<DecalEffect>(name, RecyclableGameObject.Type.Effect, 1.6f);
        // Each decal gets its own Material copied from BlankMaterial, so a change to one decal's
        // material leaves the other decals alone.
        decal.gameObject.AddComponent<MeshRenderer>().material = new Material(BlankMaterial);
        return decal.gameObject;
    }

    static GameObject Impulse(string name, ImpulseEffect.ImpulseType type)
    {
        // Impulse prefabs share a life of 0.5 s, a Duration of 0.3 and a TotalCount of 3, and
        // differ only in ImpulseType.
        var impulse = Pooled<ImpulseEffect>(name, RecyclableGameObject.Type.Effect, 0.5f);
        impulse.gameObject.AddComponent<CinemachineImpulseSource>();
        impulse.Impulse = type;
        impulse.Duration = 0.3f;
        impulse.TotalCount = 3;
        return impulse.gameObject;
    }

    internal static EffectAssetList_SO.Effect Effects(string name, params GameObject[] clips)
    {
        var data = ScriptableObject.CreateInstance<EffectData_SO>();
        data.name = name;
        data.Clips = clips;
        return new EffectAssetList_SO.Effect { Name = name, Asset = data };
    }

    static void BuildEffects()
    {
        GameObject tornado = Effect("Tornado", 1.5f);
        tornado.AddComponent<Rigidbody>().useGravity = false;

        var windWall = Pooled<CommonEffect>("WindWall", RecyclableGameObject.Type.Effect, 4);
        // The wall sits 2.5 units ahead at a height of 1, with a 6 by 4 by 1 trigger box. Its
        // break sound and effect names match the ArrowBreakSE sound and the ArrowBreak effect
        // registered in the lists.
        windWall.Position = new Vector3(0, 1, 2.5f);
        var wall = windWall.gameObject.AddComponent<BoxCollider>();
        wall.isTrigger = true;
        wall.size = new Vector3(6, 4, 1);
        var destroyer = windWall.gameObject.AddComponent<FlyingItemDestroyer>();
        destroyer.destroySound = "ArrowBreakSE";
        destroyer.destoryEffect = "ArrowBreak";
        windWall.gameObject.AddComponent<CinemachineImpulseSource>();
        windWall.gameObject.AddComponent<ImpulseSourceTool>().type = ImpulseSourceTool.Type.Once;

        var afterImage = Pooled<AfterImageLauncher>("AfterImage", RecyclableGameObject.Type.Effect, 0.6f);
        afterImage.Interval = 0.05f;
        afterImage.FadeTime = 0.3f;
        afterImage.Material = BlankMaterial;

        var dash = Pooled<Yasuo_R_AfterImage>("R_Dash", RecyclableGameObject.Type.Effect, 1);
        dash.animator = dash.gameObject.AddComponent<Animator>();

        GameObject finalHit = Effect("R_Final", 1);
        // The shard is a child of R_Final and is cloned with it; its kinematic, gravity-free body
        // is given ActiveSpeed (0, 2, 4).
        GameObject shard = Node("Shard", finalHit.transform);
        var shardBody = shard.AddComponent<Rigidbody>();
        shardBody.useGravity = false;
        shardBody.isKinematic = true;
        shard.AddComponent<EffectSpeed>().ActiveSpeed = new Vector3(0, 2, 4);

        var list = ScriptableObject.CreateInstance<EffectAssetList_SO>();
        // Names are the lookup keys; BeamDecal, Heal, ArrowBreak, Yasuo0_Hit and Arashi_Hit must
        // match the effect names set on the beam, the heal item, the wind wall and in SetDamage.
        list.List = new[]
        {
            Effects("Yasuo0_A", Many(4, i => Effect("Slash" + i))),
            Effects("Yasuo0_Q", Effect("Stab"), Decal("Crack"), tornado, Effect("Q3"), Effect("DashQRing"), Impulse("DashQWind", ImpulseEffect.ImpulseType.Count)),
            Effects("Yasuo0_W", windWall.gameObject),
            Effects("Yasuo0_E", Effect("Flash"), afterImage.gameObject),
            Effects("Yasuo0_R", dash.gameObject, Effect("R1"), Effect("R2"), Effect("R3"), Impulse("R_Shake", ImpulseEffect.ImpulseType.Time), finalHit),
            Effects("Arashi", Many(4, i => Effect("ArashiSlash" + i))),
            Effects("Item", BuildArrow(), BuildBeam(), BuildHealItem()),
            Effects("Yasuo0_Hit", Effect("SwordHit")),
            Effects("Arashi_Hit", Effect("ArashiHit")),
            Effects("Heal", Effect("HealGlow", 1)),
            Effects("ArrowBreak", Effect("ArrowBreak")),
            Effects("BeamDecal", Decal("BeamDecal")),
        };
        Root("EffectManager").AddComponent<EffectManager>().EffectAssetList = list;
    }

    /// <summary>
    /// The Player target tag matches the hero's tag. The arrow carries its own RecyclableGameObject
    /// with EndingAction.None and a 4 s life, instead of coming through Pooled.
    /// </summary>
    internal static GameObject BuildArrow()
    {
        GameObject arrow = Node("Arrow");
        arrow.tag = "FlyingItem";
        var item = arrow.AddComponent<ArrowItem>();
        item.m_RigidBody = arrow.AddComponent<Rigidbody>();
        item.m_Collider = arrow.AddComponent<BoxCollider>();
        item.m_Collider.isTrigger = true;
        item.m_Collider.size = new Vector3(0.2f, 0.2f, 1);
        item.m_TrailRenderer = arrow.AddComponent<TrailRenderer>();
        item.m_DamageCollider = arrow.AddComponent<CommonDamageCollider>();
        item.m_DamageCollider.TargetTag = new[] { "Player" };
        item.m_DamageCollider.Damage = 5;
        item.m_RG = arrow.AddComponent<RecyclableGameObject>();
        item.m_RG._Type = RecyclableGameObject.Type.Effect;
        item.m_RG.Action = RecyclableGameObject.EndingAction.None;
        item.m_RG.Life = 4;
        return arrow;
    }

    static GameObject BuildBeam()
    {
        // MagicBeam lives 2 s, and its launcher places BeamDecal from (0, 1, 2) over a distance of
        // 3.
        GameObject beam = Effect("MagicBeam", 2);
        var launcher = beam.AddComponent<DecalLauncher>();
        launcher.DecalEffectName = "BeamDecal";
        launcher.LaunchPoint = new Vector3(0, 1, 2);
        launcher.LaunchDistance = 3;
        launcher.CancelWhenNoHit = true;
        return beam;
    }

    internal static GameObject BuildHealItem()
    {
        GameObject heal = Node("HealItem");
        heal.tag = "Item";
        var pooled = heal.AddComponent<RecyclableGameObject>();
        pooled._Type = RecyclableGameObject.Type.Effect;
        pooled.Life = 10;
        var item = heal.AddComponent<HealItem>();
        item.health = 20;
        item.healSoundName = "HealSE";
        item.healEffectName = "Heal";
        // A trigger centred at y = 1 with height 2 spans y = 0 to 2, the same height as a
        // character's capsule.
        var trigger = heal.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1, 0);
        trigger.size = new Vector3(1, 2, 1);
        heal.AddComponent<VerticalBillboard>();
        return heal;
    }
    #endregion

    #region Colliders
    /// <summary>
    /// Each box is a parentless prefab with a trigger collider; Position is set on the damage
    /// collider, separate from the box's own centre, which stays at zero. By default it lives 0.2 s
    /// with no knock-off.
    /// </summary>
    static GameObject DamageBox(string name, bool hero, float damage, Vector3 position, Vector3 size, float knockOff = 0, float life = 0.2f)
    {
        var box = Node(name).AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        var damager = box.gameObject.AddComponent<RangeDamageCollider>();
        SetDamage(damager, hero, damage);
        damager._Type = RecyclableGameObject.Type.Collider;
        damager.Life = life;
        damager.Position = position;
        damager.KnockOffPower = knockOff;
        return box.gameObject;
    }

    static void SetDamage(RangeDamageCollider damager, bool hero, float damage)
    {
        // Hero boxes target "Enemy" and enemy boxes target "Player", the tags set in BuildEnemies
        // and BuildHero; the hit sound and effect names match entries in the two lists.
        damager.TargetTag = new[] { hero ? "Enemy" : "Player" };
        damager.Damage = damage;
        damager.HitSoundName = hero ? "Yasuo0SE_Hit" : "ArashiSE_Hit";
        damager.HitEffectName = hero ? "Yasuo0_Hit" : "Arashi_Hit";
    }

    static ColliderAssetList_SO.Collider Colliders(string name, params GameObject[] clips)
    {
        var data = ScriptableObject.CreateInstance<ColliderData_SO>();
        data.name = name;
        data.Clips = clips;
        return new ColliderAssetList_SO.Collider { Name = name, Asset = data };
    }

    static void BuildColliders()
    {
        Vector3 ahead = new Vector3(0, 1, 1.5f);
        var stab = new Vector3(0, 1, 2.5f);
        var list = ScriptableObject.CreateInstance<ColliderAssetList_SO>();
        // Worked values: Slash0 to Slash2 deal 10 and Slash3 deals 15; R0 and R1 deal 20 with
        // knock-off -0.5, and R2 deals 40 with -10; ArashiSlash0 to 3 deal 5 and ArashiSlash4
        // deals 10. The tornado box lives 1.5 s, the same life as the Tornado effect.
        list.List = new[]
        {
            Colliders("Yasuo_A", Many(4, i => DamageBox("Slash" + i, true, i == 3 ? 15 : 10, ahead, new Vector3(3, 2, 2.5f)))),
            Colliders("Yasuo_Q",
                DamageBox("Stab0", true, 15, stab, new Vector3(1.5f, 2, 4.5f)),
                DamageBox("Stab1", true, 15, stab, new Vector3(1.5f, 2, 4.5f)),
                DamageBox("Tornado", true, 15, new Vector3(0, 1, 0), new Vector3(2, 3, 2), 10, 1.5f),
                DamageBox("DashQ", true, 15, new Vector3(0, 1, 0), new Vector3(4, 2, 4)),
                DamageBox("DashQWind", true, 15, new Vector3(0, 1, 0), new Vector3(4, 2, 4), 10)),
            Colliders("Yasuo_R", Many(3, i => DamageBox("R" + i, true, i == 2 ? 40 : 20, new Vector3(0, 4, 2), new Vector3(4, 12, 5), i == 2 ? -10 : -0.5f))),
            Colliders("Arashi_A", Many(5, i => DamageBox("ArashiSlash" + i, false, i == 4 ? 10 : 5, new Vector3(0, 1, 1.5f), new Vector3(2.5f, 2, 3)))),
        };
        Root("ColliderManager").AddComponent<ColliderManager>().ColliderAssetList = list;
    }
    #endregion

    #region HUD
    static Hud_HealthBar BuildHud(out GameObject introduction, out GameObject gameOverText)
    {
        GameObject canvas = Root("HUD", true);

        GameObject combo = Node("Combo", canvas.transform, true);
        // Placed at the screen's right edge, 770 units up.
        combo.transform.position = new Vector3(Screen.width, 770, 0);
        Combo = combo.AddComponent<Text>();
        var hudCombo = combo.AddComponent<Hud_Combo>();
        hudCombo.textObj = Combo;
        hudCombo.rectTransform = combo.GetComponent<RectTransform>();

        // Parentless and outside roots, so it stays an inactive prefab that Hud_EnemyHealthBar
        // holds as p_HealthBar. forEnemy is the flag Show counts bars by.
        GameObject barPrefab = Node("EnemyHealthBar", null, true);
        var enemyBar = barPrefab.AddComponent<Hud_HealthBar>();
        enemyBar.m_Image = barPrefab.AddComponent<Image>();
        enemyBar.forEnemy = true;
        enemyBar.hideTime = 3;
        barPrefab.AddComponent<GameObjectPoolIndividual>();
        Node("EnemyHealthBars", canvas.transform, true).AddComponent<Hud_EnemyHealthBar>().p_HealthBar = barPrefab;

        GameObject heroBar = Node("HealthBar", canvas.transform, true);
        var heroHealthBar = heroBar.AddComponent<Hud_HealthBar>();
        // The same Image is stored in HeroBar, where Show reads its fill.
        heroHealthBar.m_Image = HeroBar = heroBar.AddComponent<Image>();

        // Built in Q, W, E, R order with empty masks. Only index 0 is a Hud_YasuoQ, and the cast
        // below relies on that.
        SkillHuds = new Hud_Skill[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject skill = Node("Skill" + "QWER"[i], canvas.transform, true);
            skill.AddComponent<RawImage>();
            Hud_Skill hud = i == 0 ? skill.AddComponent<Hud_YasuoQ>() : skill.AddComponent<Hud_Skill>();
            hud.mask = Node("Mask", skill.transform, true).AddComponent<Image>();
            hud.mask.fillAmount = 0;
            hud.text = Node("Text", skill.transform, true).AddComponent<Text>();
            SkillHuds[i] = hud;
        }
        var q = (Hud_YasuoQ)SkillHuds[0];
        // Three 1x1 textures, named QLayer0 to QLayer2.
        q.layerSprite = Many<Texture>(3, i => new Texture2D(1, 1) { name = "QLayer" + i });
        q.stage = QStage = Node("Stage", q.transform, true).AddComponent<Image>();
        // The stage image starts disabled; Show prints "(hidden)" while it stays so.
        QStage.enabled = false;

        introduction = Node("Introduction", canvas.transform, true);
        introduction.AddComponent<Text>().text = "Press any key";
        gameOverText = Node("GameOverText", canvas.transform, true);
        gameOverText.AddComponent<Text>().text = "Game Over";
        // The game-over text starts inactive; Show reports its activeSelf.
        gameOverText.SetActive(false);
        return heroHealthBar;
    }
    #endregion

    #region Characters
    static RuntimeAnimatorController HeroController()
    {
        var controller = new RuntimeAnimatorController();
        controller.behaviours.Add(ScriptableObject.CreateInstance<YasuoAnimState>());
        controller.Add("GameStart", new AnimatorState("DanceOut", "", 1));
        // Attack holds two states in order, Attack and then Sheath; each state's events lie within
        // its length, for example 0.2, 0.3 and 0.45 within 0.6.
        controller.Add("Attack",
            new AnimatorState("Attack", "", 0.6f, new AnimationEvent(0.2f, "AttackColliderActive"), new AnimationEvent(0.3f, "SkillEUnlock"), new AnimationEvent(0.45f, "AttackFinish")),
            new AnimatorState("Sheath", "", 1, new AnimationEvent(0.9f, "Sheath")));
        controller.Add("SkillQ", new AnimatorState("SkillQ", "", 0.5f, new AnimationEvent(0.15f, "YasuoQColliderActive"), new AnimationEvent(0.4f, "AttackFinish")));
        // These three skills share one shape: a length of 0.5 with AttackFinish at 0.4.
        foreach (string skill in new[] { "SkillQWindRelease", "SkillEQ", "SkillW" })
            controller.Add(skill, new AnimatorState(skill, "", 0.5f, new AnimationEvent(0.4f, "AttackFinish")));
        controller.Add("SkillR", new AnimatorState("SkillR", "", 1.2f, new AnimationEvent(0.2f, "SkillRAttack", 1), new AnimationEvent(0.5f, "SkillRAttack", 2), new AnimationEvent(0.9f, "SkillRAttack", 3)));
        controller.Add("Die", new AnimatorState("Die", "", 0));
        return controller;
    }

    static RuntimeAnimatorController EnemyController()
    {
        var controller = new RuntimeAnimatorController();
        controller.behaviours.Add(ScriptableObject.CreateInstance<ArashiAnimState>());
        controller.Add("Respawn", new AnimatorState("Spawn", "RecoverStiff", 1));
        controller.Add("Hit", new AnimatorState("Hit", "RecoverStiff", 0.5f));
        controller.Add("FallToGround", new AnimatorState("GetUp", "RecoverStiff", 1));
        // Gives LightAttk1 to LightAttk3, each with an AttackColliderActive event carrying 1 to 3
        // (i + 1).
        controller.Add("Attack", Many(3, i => new AnimatorState("LightAttk" + (i + 1), "Combo", 0.6f, new AnimationEvent(0.3f, "AttackColliderActive", i + 1))));
        controller.Add("DashAttack", new AnimatorState("DashAttack", "", 1, new AnimationEvent(0.3f, "DashAttackStart")));
        controller.Add("KnockOff", new AnimatorState("KnockOff", "", 0));
        controller.Add("Die", new AnimatorState("Die", "", 0));
        return controller;
    }

    /// <summary>
    /// The capsule is centred at y = 1 with height 2, so it spans y = 0 to 2 with the object's
    /// origin at its feet. The hero passes false and the enemy passes true for kinematic.
    /// </summary>
    static CapsuleCollider Body(GameObject character, bool kinematic)
    {
        character.AddComponent<Rigidbody>().isKinematic = kinematic;
        var capsule = character.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 0.5f;
        capsule.height = 2;
        character.AddComponent<AudioSource>().playOnAwake = false;
        return capsule;
    }

    static AudioSource Audio(string name, Transform parent)
    {
        var source = Node(name, parent).AddComponent<AudioSource>();
        source.playOnAwake = false;
        return source;
    }

    static void BuildHero(Hud_HealthBar heroBar, GameObject introduction, GameObject gameOverText)
    {
        GameObject hero = Root("Yasuo");
        // The Player tag is what enemy damage boxes and arrows target.
        hero.tag = "Player";
        hero.layer = 3;
        hero.transform.position = HeroSpawn;
        Body(hero, false);
        var animator = hero.AddComponent<Animator>();
        animator.runtimeAnimatorController = HeroController();

        // Two submeshes with one triangle each.
        var mesh = new Mesh { name = "YasuoBody", subMeshCount = 2 };
        mesh.SetTriangles(new[] { 0, 1, 2 }, 0);
        mesh.SetTriangles(new[] { 2, 1, 3 }, 1);
        GameObject model = Node("Model", hero.transform);
        var skin = model.AddComponent<SkinnedMeshRenderer>();
        skin.sharedMesh = mesh;
        GameObject sheath = Node("SheathPoint", Node("Hand", model.transform).transform);

        GameObject rCamera = Node("SkillRCamera", hero.transform);
        rCamera.SetActive(false);

        // DamageBox builds this as a parentless prefab; reparenting it under the hero makes it
        // activate with the hero. Its box centre then moves to (0, 1, 0.5), and it ends by
        // Disable.
        var eCollider = DamageBox("E_DamageCollider", true, 10, Vector3.zero, new Vector3(2, 2, 3)).GetComponent<RangeDamageCollider>();
        eCollider.transform.SetParent(hero.transform, false);
        eCollider.GetComponent<BoxCollider>().center = new Vector3(0, 1, 0.5f);
        eCollider.Action = RecyclableGameObject.EndingAction.Disable;

        var property = hero.AddComponent<YasuoProperty>();
        // Chained, so health starts at its maximum of 100.
        property.health = property.healthMax = 100;
        property.moveSpeed = 8;
        property.m_Animator = animator;
        property.m_ModelRenderer = skin;
        property.SheathPoint = sheath.transform;
        property.WindBlow_Effect = Node("WindBlow", hero.transform).AddComponent<ParticleSystem>();
        property.Q_Effect = Node("Q_Flash", hero.transform).AddComponent<ParticleSystem>();
        property.E_Flash_Effect = Node("E_Flash", hero.transform).AddComponent<ParticleSystem>();
        property.HavingWind = Audio("HavingWind", hero.transform);
        property.m_SkillHud = SkillHuds;
        property.SkillRCamera = rCamera.AddComponent<Animator>();

        var controller = hero.AddComponent<YasuoController>();
        controller.E_DirectionCheck = Node("E_DirectionCheck", hero.transform).transform;
        controller.gameReadyMusic = Audio("GameReadyMusic", hero.transform);
        controller.gameReadyMusic.clip = Clip("GameReady", 30);
        controller.introduction = introduction;
        controller.gameOverText = gameOverText;
        controller.m_E_DamageCollider = eCollider;
        Hero = controller;
        heroBar.m_Entity = property;
    }

    static void BuildEnemies()
    {
        // A plain Node outside roots, so the enemy stays an inactive prefab that EnemyManager
        // clones.
        GameObject arashi = Node("Arashi");
        arashi.tag = "Enemy";
        arashi.layer = 8;
        Body(arashi, true);
        var animator = arashi.AddComponent<Animator>();
        animator.runtimeAnimatorController = EnemyController();
        arashi.AddComponent<NavMeshAgent>();
        var entity = arashi.AddComponent<Entity>();
        entity.health = entity.healthMax = 40;
        entity.moveSpeed = 4;
        entity.m_Animator = animator;
        // Four empty child objects, Decoration0 to Decoration3, under the enemy.
        arashi.AddComponent<EnemyController>().Decoration = Many(4, i => Node("Decoration" + i, arashi.transform));

        GameObject manager = Root("EnemyManager");
        var launcher = Node("ArrowLauncher", manager.transform).AddComponent<ArrowLauncher>();
        // The launcher starts disabled.
        launcher.enabled = false;
        // Each shoot point lies 8 units above spawn height; for example, the first is (11.88, 8.3,
        // 39.484).
        launcher.shootPoint = new[] { HeroSpawn + new Vector3(-25, 8, 10), HeroSpawn + new Vector3(20, 8, 20), HeroSpawn + new Vector3(15, 8, -25) };
        launcher.min = 2;
        launcher.max = 4;
        var enemies = manager.AddComponent<EnemyManager>();
        // As high above the ground as the hero's spawn point: a new enemy's agent places it on the
        // ground, while a pooled one, its agent off, drops and lands, which hands it to its agent.
        enemies.spawnPoints = new[] { HeroSpawn + new Vector3(15, 0, 0), HeroSpawn + new Vector3(-15, 0, 0), HeroSpawn + new Vector3(0, 0, 15), HeroSpawn + new Vector3(0, 0, -15) };
        // There is only one enemy kind, the Arashi prefab built above.
        enemies.Enemies = new[] { arashi };
        enemies.arrowLauncher = launcher;
    }
    #endregion
}
