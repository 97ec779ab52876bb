/*
 * Builds the camera and the sound, effect and collider managers with their asset lists once per
 * test process, and gives test classes helpers for fighters, boxes, child objects, sound counts
 * and near-equality checks. GameWorld's constructor calls SharedAssets.Build, so any test can look
 * up pooled objects by list name and index without its own setup. Each manager is built inactive,
 * given its list, and only then activated.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The managers keep static tables, so the test process shares one set, built on first use and
/// never destroyed; prefabs are built inactive, as Scene.cs builds them.
/// </summary>
public static class SharedAssets
{
    private static bool built;

    public static void Build()
    {
        if (built)
            return;
        built = true;
        // Tagged MainCamera, the tag Unity's Camera.main looks for.
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        // PoolTests relies on these numbers: a 0.5 s rise, a 1 s hold, a 0.5 s fade, and a carrier
        // life of 2.5 s.
        var swell = ScriptableObject.CreateInstance<SoundData_SO>();
        swell.AppearTime = 0.5f;
        swell.LastTime = 1;
        swell.FadeTime = 0.5f;
        swell.CertainLife = 2.5f;
        var sounds = ScriptableObject.CreateInstance<SoundAssetList_SO>();
        sounds.List = new[]
        {
            Scene.Sound("RangeHitSE", 1, ScriptableObject.CreateInstance<DecaySoundData_SO>()), Scene.Sound("Swell", 1, swell),
            Scene.Sound("ChildSE"), Scene.Sound("HealSE"), Scene.Sound("ArrowBreakSE"),
        };
        // The list and prefab are set while the manager is inactive, so they are in place when
        // SetActive wakes the component.
        var soundManager = Manager<SoundManager>("SoundManager");
        soundManager.Tasks = sounds;
        soundManager.soundPrefab = Scene.SoundCarrier();
        soundManager.gameObject.SetActive(true);

        var effects = ScriptableObject.CreateInstance<EffectAssetList_SO>();
        // Each entry pairs a name with prefabs that are fetched later by that name and an index.
        // Spark 0 carries the offset (0, 1, 2), a 30 degree yaw, scale 2 and a 0.5 s Life, and
        // Spark 1 lives 2 s. In the Item list, 0 is the arrow, 1 a beam and 2 the heal item.
        effects.List = new[]
        {
            Scene.Effects("Spark", Effect("Spark", 0.5f, new Vector3(0, 1, 2), new Vector3(0, 30, 0), 2), Effect("Ember", 2)),
            Scene.Effects("Item", Scene.BuildArrow(), Effect("MagicBeam", 2), Scene.BuildHealItem()),
            Scene.Effects("Heal", Effect("HealGlow", 1)),
            Scene.Effects("ArrowBreak", Effect("ArrowBreak", 0.5f)),
        };
        var effectManager = Manager<EffectManager>("EffectManager");
        effectManager.EffectAssetList = effects;
        effectManager.gameObject.SetActive(true);

        var slashes = ScriptableObject.CreateInstance<ColliderData_SO>();
        slashes.name = "Slash";
        // Slash0 is an unscaled box 1.5 ahead of its basis. Slash1 is 2.5 ahead, turned 45 degrees
        // and scaled 1 x 2 x 1.
        slashes.Clips = new[]
        {
            DamageBox("Slash0", new Vector3(0, 1, 1.5f), Vector3.zero, Vector3.one),
            DamageBox("Slash1", new Vector3(0, 1, 2.5f), new Vector3(0, 45, 0), new Vector3(1, 2, 1)),
        };
        var colliders = ScriptableObject.CreateInstance<ColliderAssetList_SO>();
        colliders.List = new[] { new ColliderAssetList_SO.Collider { Name = "Slash", Asset = slashes } };
        var colliderManager = Manager<ColliderManager>("ColliderManager");
        colliderManager.ColliderAssetList = colliders;
        colliderManager.gameObject.SetActive(true);
    }

    /// <summary>
    /// Inactive from the start, so nothing added to it wakes until the caller activates it.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static T Manager<T>(string name) where T : Component
    {
        return Prefab(name).AddComponent<T>();
    }


    /// <summary>
    /// Position and angle are taken relative to the transform the effect is attached to, as
    /// PoolTests checks. The single scale value is applied to all three axes.
    /// </summary>
    private static GameObject Effect(string name, float life, Vector3 position = default, Vector3 euler = default, float scale = 1)
    {
        var effect = Prefab(name).AddComponent<CommonEffect>();
        effect._Type = RecyclableGameObject.Type.Effect;
        effect.Life = life;
        effect.Position = position;
        effect.EulerAngle = euler;
        effect.Scale = Vector3.one * scale;
        return effect.gameObject;
    }




    /// <summary>
    /// Every slash clip is a 3 x 2 x 2.5 trigger that deals 10 to Enemy-tagged targets, plays
    /// RangeHitSE and lasts 0.2 s. Only the placement differs between clips.
    /// </summary>
    private static GameObject DamageBox(string name, Vector3 position, Vector3 euler, Vector3 scale)
    {
        var box = Prefab(name).AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(3, 2, 2.5f);
        var damager = box.gameObject.AddComponent<RangeDamageCollider>();
        damager.TargetTag = new[] { "Enemy" };
        damager.Damage = 10;
        damager.HitSoundName = "RangeHitSE";
        damager._Type = RecyclableGameObject.Type.Collider;
        damager.Life = 0.2f;
        damager.Position = position;
        damager.EulerAngle = euler;
        damager.Scale = scale;
        return box.gameObject;
    }
}

/// <summary>
/// A World with the shared managers in place.
/// </summary>
public abstract class GameWorld : World
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this runs before every test, but only the
    /// first call builds anything.
    /// </summary>
    protected GameWorld()
    {
        SharedAssets.Build();
    }

    /// <summary>
    /// With rect true the object gets a RectTransform, which the HUD tests cast to. The false
    /// second argument to SetParent keeps the child's local position, rotation and scale as they
    /// were made.
    /// </summary>
    protected static GameObject Child(GameObject parent, string name, bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// An inactive character: kinematic body, capsule, animator, Entity.
    /// </summary>
    protected Entity Fighter(string name, string tag, Vector3 at, float health = 50)
    {
        // Enemy fighters go on layer 8 and all others on 3. RuleTests expects an Enemy to move to
        // layer 7 when knocked off, to 11 when dead, and back to 8 on respawn.
        GameObject go = Make(name, tag, tag == "Enemy" ? 8 : 3);
        go.transform.position = at;
        // Kinematic, so physics does not move it; RuleTests expects a knock-off to turn this off.
        go.AddComponent<Rigidbody>().isKinematic = true;
        // Raised by 1, so with the default capsule height of 2 its base sits at the object's
        // position.
        go.AddComponent<CapsuleCollider>().center = new Vector3(0, 1, 0);
        var entity = go.AddComponent<Entity>();
        // Both start at the same value, so Heal can never lift health above the starting amount.
        entity.health = entity.healthMax = health;
        entity.m_Animator = go.AddComponent<Animator>();
        return entity;
    }

    protected GameObject Box(string name, int layer, Vector3 at, Vector3 size, bool trigger = false)
    {
        GameObject go = Make(name, "Untagged", layer);
        go.transform.position = at;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    /// <summary>
    /// Active pooled sound carriers of that name.
    /// </summary>
    protected static int Sounds(string name)
    {
        return Object.FindObjectsOfType<SoundPrefab>().Count(x => x.name == name);
    }

    protected static void Near(Vector3 expected, Vector3 actual)
    {
        // Compares by distance, allowing at most 0.001, and prints both vectors on failure.
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
    }

    protected static void Near(Color expected, Color actual)
    {
        // Alpha is ignored; the summed RGB difference must stay under 0.0001.
        float off = Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b);
        Assert.True(off < 1e-4f, "expected " + expected + ", got " + actual);
    }
}
