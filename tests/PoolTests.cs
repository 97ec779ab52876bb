/*
 * Exercises the name-and-index pools of EffectManager, ColliderManager and SoundManager. It covers
 * objects taken out, returned under their manager's transform and handed out again, placement
 * relative to a basis, and expiry after each prefab's Life. It also checks that a second manager
 * can add names, that a child outlives its recycled parent, and the sound volume envelope.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PoolTests : GameWorld
{
    /// <summary>
    /// A pooled object is named by its list name and index. A returned object is handed out again,
    /// while asking a second time with the first still out makes a new one.
    /// </summary>
    [Fact]
    public void ManagersPoolByNameAndIndex()
    {
        GameObject ember = EffectManager.GetEffect("Spark", 1);
        Assert.Equal("Spark1", ember.name);
        Assert.False(ember.activeSelf);
        Assert.Equal(2, ember.GetComponent<CommonEffect>().Life);
        EffectManager.Recycle(ember);
        Assert.Same(EffectManager.instance.transform, ember.transform.parent);
        Assert.Same(ember, EffectManager.GetEffect("Spark", 1));
        GameObject another = EffectManager.GetEffect("Spark", 1);
        Assert.NotSame(ember, another);
        EffectManager.Recycle(ember);
        EffectManager.Recycle(another);

        // The basis is at x 400 and yawed 90 degrees, so Spark0's offset (0, 1, 2) turns to (2, 1,
        // 0), giving (402, 1, 0). Its 30 degree yaw adds up to 120, and its scale of 2 applies on
        // every axis.
        GameObject basis = Make("Basis");
        basis.transform.position = new Vector3(400, 0, 0);
        basis.transform.eulerAngles = new Vector3(0, 90, 0);
        GameObject spark = EffectManager.PlayAttachedEffect("Spark", 0, basis.transform);
        Assert.Equal("Spark0", spark.name);
        Assert.True(spark.activeSelf);
        Near(new Vector3(402, 1, 0), spark.transform.position);
        Assert.Equal(120, spark.transform.eulerAngles.y, 3);
        Near(new Vector3(2, 2, 2), spark.transform.localScale);

        // Slash1's offset (0, 1, 2.5) turns the same way, giving (402.5, 1, 0), and its 45 degree
        // yaw adds up to 135.
        GameObject slash = ColliderManager.PlaceAttachedCollider("Slash", 1, basis.transform);
        Assert.Equal("Slash1", slash.name);
        Assert.True(slash.activeSelf);
        Near(new Vector3(402.5f, 1, 0), slash.transform.position);
        Assert.Equal(135, slash.transform.eulerAngles.y, 3);
        Near(new Vector3(1, 2, 1), slash.transform.localScale);

        // Each goes back to its pool after its Life (0.2 s and 0.5 s).
        Seconds(0.15f);
        // At 0.15 s the slash is still out, and at 0.25 s it is back in its pool. The spark stays
        // until after 0.5 s and is checked at 0.55 s.
        Assert.True(slash.activeSelf);
        Seconds(0.1f);
        Assert.False(slash.activeSelf);
        Assert.Same(ColliderManager.instance.transform, slash.transform.parent);
        Assert.True(spark.activeSelf);
        Seconds(0.3f);
        Assert.False(spark.activeSelf);
        Assert.Same(EffectManager.instance.transform, spark.transform.parent);
        Assert.Same(spark, EffectManager.GetEffect("Spark", 0));
        Assert.Same(slash, ColliderManager.GetCollider("Slash", 1));
        EffectManager.Recycle(spark);
        ColliderManager.Recycle(slash);

        // An unknown list name gives null and logs one error from each manager. The pattern needs
        // both errors to mention the name.
        string errors = Logged(() =>
        {
            Assert.Null(EffectManager.GetEffect("Nothing", 0));
            Assert.Null(ColliderManager.GetCollider("Nothing", 0));
        });
        Assert.Equal(2, Regex.Matches(errors, "Error: .*Nothing").Count);
    }

    /// <summary>
    /// The second manager repeats Spark and Slash with other prefabs and adds Glint and Sweep. The
    /// test expects the first Spark entry to stay (Spark 1 still lives 2 s) and the new names to be
    /// served through the same static calls.
    /// </summary>
    [Fact]
    public void ASecondManagerLoadsItsNewNamesAndKeepsTheFirstOnes()
    {
        GameObject glint = Make("Glint");
        glint.AddComponent<CommonEffect>()._Type = RecyclableGameObject.Type.Effect;
        var effects = ScriptableObject.CreateInstance<EffectAssetList_SO>();
        effects.List = new[] { Scene.Effects("Spark", glint, glint), Scene.Effects("Glint", glint) };
        var sweeps = ScriptableObject.CreateInstance<ColliderData_SO>();
        sweeps.Clips = new[] { Make("Sweep") };
        var colliders = ScriptableObject.CreateInstance<ColliderAssetList_SO>();
        colliders.List = new[]
        {
            new ColliderAssetList_SO.Collider { Name = "Slash", Asset = sweeps },
            new ColliderAssetList_SO.Collider { Name = "Sweep", Asset = sweeps },
        };
        GameObject second = Make("Managers");
        second.AddComponent<EffectManager>().EffectAssetList = effects;
        second.AddComponent<ColliderManager>().ColliderAssetList = colliders;
        Assert.DoesNotContain("Exception", Logged(() => second.SetActive(true)));
        GameObject ember = EffectManager.GetEffect("Spark", 1);
        Assert.Equal(2, ember.GetComponent<CommonEffect>().Life);
        Assert.Equal("Glint0", EffectManager.GetEffect("Glint", 0).name);
        Assert.Equal("Sweep0", ColliderManager.GetCollider("Sweep", 0).name);
        EffectManager.Recycle(ember);
    }

    [Fact]
    public void ActiveChildLeavesAParentThatIsRecycled()
    {
        // Spark 0 lives 0.5 s and Spark 1 lives 2 s, so at 0.6 s the parent has been recycled
        // while its child is still running. The child is expected to be still active at the scene
        // root, not pulled into the pool with its parent.
        GameObject parent = EffectManager.PlayWorldEffect("Spark", 0, new Vector3(500, 0, 0), Vector3.zero);
        GameObject child = EffectManager.PlayChildEffect("Spark", 1, parent.transform);
        Assert.Same(parent.transform, child.transform.parent);
        Seconds(0.6f);
        Assert.False(parent.activeSelf);
        Assert.True(child.activeInHierarchy);
        Assert.Null(child.transform.parent);
    }

    [Fact]
    public void SoundVolumeRisesHoldsAndFades()
    {
        // Swell rises over 0.5 s, holds for 1 s and fades over 0.5 s. At 1/60 s a frame, 15 frames
        // is 0.25 s, half the rise, giving 0.5. 45 frames (0.75 s) and 75 frames (1.25 s) both
        // fall in the hold. 105 frames is 1.75 s, halfway through the fade, giving 0.5 again.
        SoundManager.PlaySound("Swell", new Vector3(600, 0, 0));
        SoundPrefab swell = Object.FindObjectsOfType<SoundPrefab>().Single(x => x.name == "Swell");
        AudioSource source = swell.audioSource;
        Frames(15);
        Assert.Equal(0.5f, source.volume, 3);
        Frames(30);
        Assert.Equal(1, source.volume);
        Frames(30);
        Assert.Equal(1, source.volume);
        Frames(30);
        Assert.Equal(0.5f, source.volume, 3);
        // 1.75 s plus 0.7 s is 2.45 s, just short of the 2.5 s life; 0.1 s more passes it and the
        // carrier is put away.
        Seconds(0.7f);
        Assert.True(swell.gameObject.activeSelf);
        Seconds(0.1f);
        Assert.False(swell.gameObject.activeSelf);

        // A zero phase turns the envelope off: full volume from the start.
        GameObject carrier = Make("Flat");
        var flat = carrier.AddComponent<SoundPrefab>();
        flat.audioSource = carrier.AddComponent<AudioSource>();
        // Starts at 0.2, so the check after 15 frames can tell full volume apart from both this
        // start value and the 0.5 a half-finished rise would give.
        flat.audioSource.volume = 0.2f;
        flat.Action = RecyclableGameObject.EndingAction.None;
        var data = ScriptableObject.CreateInstance<SoundData_SO>();
        data.Clips = new[] { AudioClip.Create("Flat", 44100, 1, 44100, false) };
        data.AppearTime = 0.5f;
        data.FadeTime = 0.5f;
        flat.SetData(data, 0);
        carrier.SetActive(true);
        Frames(15);
        Assert.Equal(1, flat.audioSource.volume);
    }

    [Fact]
    public void ChildSoundStartsWhenItsParentIsActivated()
    {
        // Until the parent is activated, the sound placed under it stays silent over three frames.
        // Activation starts it at once, at the given local offset.
        GameObject parent = Make("Sleeper");
        SoundManager.PlayChildSound("ChildSE", parent.transform, Vector3.up);
        SoundPrefab sound = parent.transform.GetChild(0).GetComponent<SoundPrefab>();
        Assert.Equal("ChildSE", sound.name);
        Frames(3);
        Assert.False(sound.audioSource.isPlaying);
        parent.SetActive(true);
        Assert.True(sound.audioSource.isPlaying);
        Assert.Equal(Vector3.up, sound.transform.localPosition);
    }
}
