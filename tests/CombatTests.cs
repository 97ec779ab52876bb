/*
 * Places damage colliders, thrown items and a wind wall among Fighter characters and ground boxes,
 * steps game time, then checks health, tags, sounds and pooling. Range colliders from
 * ColliderManager hit each tagged, non-invincible target once per activation. A
 * CommonDamageCollider is used up by its first touch, whether that is a target or the ground.
 * Arrows and the heal item come from the EffectManager "Item" list and go back under the manager's
 * transform when they finish.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : GameWorld
{
    /// <summary>
    /// Slash0 sits 1 up and 1.5 ahead of the basis with a 3 x 2 x 2.5 box, so it spans x 198.5 to
    /// 201.5 and z 0.25 to 2.75. All four fighters are inside, but only the two plain Enemy ones
    /// lose its 10 damage: the Player is excluded by tag and D by invincibility.
    /// </summary>
    [Fact]
    public void RangeColliderHitsEachTargetOncePerActivation()
    {
        var at = new Vector3(200, 0, 0);
        Entity first = Fighter("A", "Enemy", at + new Vector3(-1, 0, 1.5f));
        Entity second = Fighter("B", "Enemy", at + new Vector3(1, 0, 1.5f));
        Entity friend = Fighter("C", "Player", at + new Vector3(0, 0, 1.5f));
        Entity guarded = Fighter("D", "Enemy", at + new Vector3(0, 0, 2));
        guarded.invincible = true;
        foreach (Entity entity in new[] { first, second, friend, guarded })
            entity.gameObject.SetActive(true);
        GameObject basis = Make("Basis");
        basis.transform.position = at;

        GameObject slash = ColliderManager.PlaceAttachedCollider("Slash", 0, basis.transform);
        Frames(3);
        Assert.Equal(new[] { 40f, 40f, 50f, 50f }, new[] { first.health, second.health, friend.health, guarded.health });
        // Two targets hit in one activation still start just one RangeHitSE carrier.
        Assert.Equal(1, Sounds("RangeHitSE"));
        // Leaving and entering again within the same activation does not hit again.
        first.transform.position += new Vector3(0, 0, 10);
        Frames(2);
        first.transform.position -= new Vector3(0, 0, 10);
        Frames(2);
        Assert.Equal(40, first.health);

        // After the 0.2 s Life the slash is recycled, so placing it again returns the same pooled
        // object and starts a new activation, which hits A and B again and takes them from 40 to
        // 30.
        Seconds(0.2f);
        Assert.False(slash.activeSelf);
        Assert.Same(slash, ColliderManager.PlaceAttachedCollider("Slash", 0, basis.transform));
        Frames(3);
        Assert.Equal(new[] { 30f, 30f, 50f, 50f }, new[] { first.health, second.health, friend.health, guarded.health });
        Assert.Equal(2, Sounds("RangeHitSE"));

        // With no tags the ground matches too, and takes no damage.
        Box("Ground", 6, at + new Vector3(0, -0.5f, 20), new Vector3(4, 1, 4)).SetActive(true);
        // The ground's top face is at y 0, and the unit sweep box spans y -0.1 to 0.9 over the
        // same x and z, so the two overlap as soon as the sweep is active.
        GameObject sweep = Box("Sweep", 0, at + new Vector3(0, 0.4f, 20), Vector3.one, true);
        var sweeper = sweep.AddComponent<RangeDamageCollider>();
        sweeper.Action = RecyclableGameObject.EndingAction.None;
        var touched = new List<string>();
        sweeper.DamageEventObservers += x => touched.Add(x.name);
        // The sweep is given no TargetTag array. The test expects no exception to be logged and
        // the ground to be the only object reported to the damage observers.
        Assert.DoesNotContain("Exception", Logged(() =>
        {
            sweep.SetActive(true);
            Frames(2);
        }));
        Assert.Equal(new[] { "Ground" }, touched);
    }

    /// <summary>
    /// Both fighters stand within half a unit of the bolt's thin box, yet only one of them loses 5
    /// health. Which one is not fixed, so the healths are compared sorted and only one touch is
    /// recorded.
    /// </summary>
    [Fact]
    public void CommonColliderIsUsedUpByItsFirstHitOrTheGround()
    {
        var at = new Vector3(300, 0, 0);
        Entity hero = Fighter("Hero", "Player", at);
        Entity ally = Fighter("Ally", "Player", at + new Vector3(0.5f, 0, 0));
        hero.gameObject.SetActive(true);
        ally.gameObject.SetActive(true);
        Box("Ground", 6, at + new Vector3(20, -0.5f, 0), new Vector3(4, 1, 4)).SetActive(true);
        GameObject bolt = Box("Bolt", 0, at + new Vector3(0, 1, 0), new Vector3(0.2f, 0.2f, 1), true);
        var damager = bolt.AddComponent<CommonDamageCollider>();
        damager.TargetTag = new[] { "Player" };
        damager.Damage = 5;
        var touched = new List<string>();
        damager.HitObjectObservers += x => touched.Add(x.name);
        bolt.SetActive(true);
        Frames(3);
        Assert.Equal(new[] { 45f, 50f }, new[] { hero.health, ally.health }.OrderBy(x => x));
        Assert.Single(touched);

        // Deactivating, moving and reactivating starts a fresh use at x 320. There the box spans y
        // -0.1 to 0.1 and meets the ground's top at y 0.
        bolt.SetActive(false);
        bolt.transform.position = at + new Vector3(20, 0, 0);
        bolt.SetActive(true);
        Frames(3);
        Assert.Equal(new[] { touched[0], "Ground" }, touched);
        // The spent bolt is moved back over the fighters without being reactivated and deals
        // nothing more. The healths still add up to 95 (45 + 50), and no touch is added.
        bolt.transform.position = at + new Vector3(0, 1, 0);
        Frames(3);
        Assert.Equal(95, hero.health + ally.health);
        Assert.Equal(2, touched.Count);

        // With no tags the ground matches too: it takes no damage and uses the collider up.
        damager.TargetTag = new string[0];
        bolt.SetActive(false);
        bolt.transform.position = at + new Vector3(20, 0, 0);
        bolt.SetActive(true);
        Frames(3);
        Assert.Equal(new[] { touched[0], "Ground", "Ground" }, touched);
    }

    /// <summary>
    /// The first arrow falls from y 3.9 at 10 per second onto ground whose top is y 0. It lands
    /// within the half second and rests there kinematic, with its collider off and tagged
    /// WaitForRecycle. The second arrow flies upward at x 800, 100 units past the 10-wide ground,
    /// and meets nothing.
    /// </summary>
    [Fact]
    public void ArrowSticksInTheGroundOrRecyclesAfterItsLife()
    {
        var at = new Vector3(700, 0, 0);
        Box("Ground", 6, at + new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10)).SetActive(true);
        GameObject stuck = EffectManager.GetEffect("Item", 0);
        GameObject lost = EffectManager.GetEffect("Item", 0);
        stuck.transform.position = at + new Vector3(0, 3.9f, 0);
        stuck.GetComponent<Rigidbody>().velocity = new Vector3(0, -10, 5);
        lost.transform.position = at + new Vector3(100, 4, 0);
        lost.GetComponent<Rigidbody>().velocity = new Vector3(0, 5, 5);
        stuck.SetActive(true);
        lost.SetActive(true);
        Seconds(0.5f);
        Assert.True(stuck.GetComponent<Rigidbody>().isKinematic);
        Assert.False(stuck.GetComponent<BoxCollider>().enabled);
        Assert.Equal("WaitForRecycle", stuck.tag);
        Assert.Equal(0, stuck.transform.position.y, 3);

        // At 4.1 s the free arrow is back in the pool while the stuck one is still out. By 4.5 s
        // the stuck one is back too, with its tag, collider and body restored to their flying
        // settings.
        Seconds(3.6f);
        Assert.False(lost.activeSelf);
        Assert.Same(EffectManager.instance.transform, lost.transform.parent);
        Assert.True(stuck.activeSelf);
        Seconds(0.4f);
        Assert.False(stuck.activeSelf);
        Assert.Same(EffectManager.instance.transform, stuck.transform.parent);
        Assert.Equal("FlyingItem", stuck.tag);
        Assert.True(stuck.GetComponent<BoxCollider>().enabled);
        Assert.False(stuck.GetComponent<Rigidbody>().isKinematic);
    }

    /// <summary>
    /// The wall is 1 deep, spanning z -0.5 to 0.5 about its centre, and the arrow starts 4 units
    /// behind it at 20 per second. At 1/60 s a frame it moves a third of a unit each frame, so the
    /// 30-frame cap is ample for it to reach the wall.
    /// </summary>
    [Fact]
    public void WindWallBreaksAnArrowFlyingIntoIt()
    {
        var at = new Vector3(900, 0, 0);
        GameObject wall = Box("WindWall", 0, at + new Vector3(0, 1, 0), new Vector3(6, 4, 1), true);
        var destroyer = wall.AddComponent<FlyingItemDestroyer>();
        destroyer.destroySound = "ArrowBreakSE";
        destroyer.destoryEffect = "ArrowBreak";
        wall.SetActive(true);
        GameObject arrow = EffectManager.GetEffect("Item", 0);
        arrow.transform.position = at + new Vector3(0, 1, -4);
        arrow.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 20);
        arrow.SetActive(true);
        for (int i = 0; i < 30 && arrow.activeSelf; i++)
            Frames(1);
        Assert.False(arrow.activeSelf);
        Assert.Same(EffectManager.instance.transform, arrow.transform.parent);
        Assert.Equal("FlyingItem", arrow.tag);
        // The arrow is expected to stop 0.5 to 1 short of the wall's centre, at or just before its
        // near face. The break effect, named ArrowBreak0 from its list name and index, appears
        // where the arrow stopped.
        Assert.InRange(arrow.transform.position.z, -1f, -0.5f);
        Assert.Equal(1, Sounds("ArrowBreakSE"));
        CommonEffect broken = Object.FindObjectsOfType<CommonEffect>().Single(x => x.name == "ArrowBreak0");
        Near(arrow.transform.position, broken.transform.position);
    }

    /// <summary>
    /// The heal item is index 2 of the Item list. Touching a Player at 90 of 100 raises health only
    /// to the 100 cap and recycles the item. It also parents the HealSE carrier, one unit up, and
    /// the Heal0 effect to the hero.
    /// </summary>
    [Fact]
    public void HealItemHealsThePlayerAndRecyclesItself()
    {
        var at = new Vector3(1000, 0, 0);
        Entity hero = Fighter("Hero", "Player", at, 100);
        hero.health = 90;
        hero.gameObject.SetActive(true);
        GameObject item = EffectManager.GetEffect("Item", 2);
        item.transform.position = at;
        item.SetActive(true);
        Frames(3);
        Assert.Equal(100, hero.health);
        Assert.False(item.activeSelf);
        Assert.Same(EffectManager.instance.transform, item.transform.parent);
        Transform[] children = Enumerable.Range(0, hero.transform.childCount).Select(hero.transform.GetChild).ToArray();
        SoundPrefab sound = children.Single(x => x.name == "HealSE").GetComponent<SoundPrefab>();
        Assert.True(sound.audioSource.isPlaying);
        Assert.Equal(Vector3.up, sound.transform.localPosition);
        Assert.True(children.Single(x => x.name == "Heal0").gameObject.activeSelf);
    }
}
