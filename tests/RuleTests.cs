/*
 * Checks game rules outside the pools: the no-repeat random draw, the skill and combo HUD widgets,
 * an Entity's damage, death and healing, and the EnemyManager singleton and its game-over
 * handling. It also covers forwarding of animation frame events and how an enemy's respawn scales
 * with the wave number. Most tests build objects inactive, set their fields by hand, then activate
 * them and step frames or seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

public class RuleTests : GameWorld
{
    /// <summary>
    /// Each cycle of five draws covers 3 to 7 once. One extra draw opens a new cycle, and the new
    /// range is expected only after that cycle's four remaining old values: 1 + 4 = 5 draws finish
    /// it, then 10 and 11 come in either order.
    /// </summary>
    [Fact]
    public void FixedRandomGivesEachValueOncePerCycle()
    {
        var random = new FixedRandom(3, 7);
        for (int cycle = 0; cycle < 3; cycle++)
            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, Enumerable.Range(0, 5).Select(i => random.Get()).OrderBy(x => x));
        random.Get();
        random.ResetRange(10, 11);
        Assert.All(Enumerable.Range(0, 4).Select(i => random.Get()).ToArray(), x => Assert.InRange(x, 3, 7));
        Assert.Equal(new[] { 10, 11 }, new[] { random.Get(), random.Get() }.OrderBy(x => x));
    }

    /// <summary>
    /// After one frame of 1/60 s, the fill is the rest time over the total, (2.5 - 1/60) / 2.5. The
    /// text shows 2 with 2.48 s left and 0.5 with 0.48 s left. At the end the text clears, the fill
    /// drops to 0 and the background goes from gray back to white.
    /// </summary>
    [Fact]
    public void SkillHudShowsTheRestOfTheCooldown()
    {
        GameObject skill = Make("SkillE");
        var background = skill.AddComponent<RawImage>();
        var hud = skill.AddComponent<Hud_Skill>();
        hud.mask = Child(skill, "Mask", true).AddComponent<Image>();
        hud.text = Child(skill, "Text", true).AddComponent<Text>();
        skill.SetActive(true);
        Frames(1);
        var cold = new ColdTime(2.5f);
        cold.StartCold();
        hud.StartCold(cold);
        Assert.Equal(Color.gray, background.color);
        Frames(1);
        Assert.Equal("2", hud.text.text);
        Assert.Equal((2.5f - 1 / 60f) / 2.5f, hud.mask.fillAmount, 4);
        Seconds(2);
        Assert.Equal("0.5", hud.text.text);
        Assert.Equal((0.5f - 1 / 60f) / 2.5f, hud.mask.fillAmount, 4);
        Seconds(0.5f);
        Assert.Equal("", hud.text.text);
        Assert.Equal(0, hud.mask.fillAmount);
        Assert.Equal(Color.white, background.color);

        // A delayed cooldown keeps the mask clear until its delay is over.
        var delayed = new DelayColdTime(1);
        delayed.StartCold(0.5f);
        hud.StartCold(delayed);
        Frames(1);
        Assert.Equal(0, hud.mask.fillAmount);
        // 0.6 s is 0.1 s past the delay, leaving about 0.9 of the 1 s cooldown, which the fill
        // shows as a fraction.
        Seconds(0.6f);
        Assert.InRange(hud.mask.fillAmount, 0.85f, 0.95f);
    }

    /// <summary>
    /// SetLayer picks the background texture from layerSprite by index. Layer 2 also shows the
    /// stage image, which drains from full to empty over six seconds and is half full at 3 s. Layer
    /// 0 hides it again.
    /// </summary>
    [Fact]
    public void YasuoQStageDrainsOverSixSeconds()
    {
        GameObject skill = Make("SkillQ");
        var background = skill.AddComponent<RawImage>();
        var hud = skill.AddComponent<Hud_YasuoQ>();
        // Three 1 x 1 textures, compared only by reference.
        hud.layerSprite = Enumerable.Range(0, 3).Select(i => (Texture)new Texture2D(1, 1) { name = "QLayer" + i }).ToArray();
        hud.mask = Child(skill, "Mask", true).AddComponent<Image>();
        hud.text = Child(skill, "Text", true).AddComponent<Text>();
        hud.stage = Child(skill, "Stage", true).AddComponent<Image>();
        hud.stage.enabled = false;
        skill.SetActive(true);
        Frames(1);
        hud.SetLayer(2);
        Assert.Same(hud.layerSprite[2], background.texture);
        Assert.True(hud.stage.enabled);
        Seconds(3);
        Assert.Equal(0.5f, hud.stage.fillAmount, 3);
        Seconds(3.1f);
        Assert.Equal(0, hud.stage.fillAmount);
        hud.SetLayer(0);
        Assert.Same(hud.layerSprite[0], background.texture);
        Assert.False(hud.stage.enabled);
    }

    /// <summary>
    /// The combo colour runs from cyan to yellow over the first 25 hits and from yellow to red over
    /// the next 25. So 1 hit is 1/25 of the way, 10 hits is 0.4, 25 is yellow, 30 is 0.2 toward
    /// red, and 51 is red. The counter slides in from Screen.width to Screen.width - 700 within
    /// 0.25 s. The test expects it to lapse 4 s after 11 hits, 3 s after 30 and 2 s after 51.
    /// </summary>
    [Fact]
    public void ComboCounterColoursSlidesInAndLapses()
    {
        GameObject canvas = Make("HUD");
        GameObject counter = Child(canvas, "Combo", true);
        counter.transform.position = new Vector3(Screen.width, 770, 0);
        var text = counter.AddComponent<Text>();
        var hud = counter.AddComponent<Hud_Combo>();
        hud.textObj = text;
        hud.rectTransform = (RectTransform)counter.transform;
        canvas.SetActive(true);
        Frames(1);
        int hits = 0;
        // Only a hit 0.1 s after the last shown one is shown.
        void HitTo(int count)
        {
            while (hits < count - 1)
                Hit();
            // Seven frames at 1/60 s is about 0.117 s, just over the 0.1 s gap, so the final hit's
            // count is the one the text must show.
            Frames(7);
            Hit();
            Assert.Equal(count + " Combo", text.text);
        }
        void Hit()
        {
            Hud_Combo.AddCombo();
            hits++;
        }
        // Stays up (shaking about x 1220) until the lapse, then slides off.
        void Lapses(float after)
        {
            // Timed from the last hit: the counter must still be up 0.2 s before the expected
            // lapse and fully back at Screen.width 0.3 s after it.
            Seconds(after - 0.2f);
            Assert.InRange(counter.transform.position.x, 1190, 1250);
            Seconds(0.5f);
            Assert.Equal(Screen.width, counter.transform.position.x);
            hits = 0;
        }

        HitTo(1);
        Near(Color.Lerp(Color.cyan, Color.yellow, 1 / 25f), text.color);
        Frames(1);
        Assert.InRange(counter.transform.position.x, Screen.width - 699, Screen.width - 1);
        Seconds(0.25f);
        Assert.Equal(Screen.width - 700, counter.transform.position.x);
        HitTo(10);
        Near(Color.Lerp(Color.cyan, Color.yellow, 0.4f), text.color);
        // A hit straight after the shown one updates the text to 11 but leaves the colour at the
        // 10-hit value.
        Hit();
        Assert.Equal("11 Combo", text.text);
        Near(Color.Lerp(Color.cyan, Color.yellow, 0.4f), text.color);
        Lapses(4);

        HitTo(25);
        Near(Color.yellow, text.color);
        HitTo(30);
        Near(Color.Lerp(Color.yellow, Color.red, 0.2f), text.color);
        Lapses(3);

        HitTo(51);
        Near(Color.red, text.color);
        Lapses(2);
    }

    [Fact]
    public void EntityTakesDamageDiesAndHeals()
    {
        Entity entity = Fighter("Target", "Enemy", new Vector3(1100, 0, 0));
        var agent = entity.gameObject.AddComponent<NavMeshAgent>();
        var taken = new List<float>();
        entity.takeDamageEvent += taken.Add;
        entity.gameObject.SetActive(true);
        Animator animator = entity.m_Animator;
        Rigidbody body = entity.GetComponent<Rigidbody>();

        // No power, or a negative one on the ground, stuns.
        entity.TakeDamage(10, -5);
        Assert.True(entity.stiff);
        Assert.False(entity.knockOff);
        Assert.Equal(new[] { "Hit" }, animator.triggersSet);
        Assert.Equal(40, entity.health);
        Assert.Equal(8, entity.gameObject.layer);

        // Power 8 becomes an upward velocity of 8. The body leaves kinematic mode, the
        // NavMeshAgent is switched off and the layer moves from 8 to 7.
        entity.TakeDamage(5, 8);
        Assert.True(entity.knockOff);
        Assert.Equal(7, entity.gameObject.layer);
        Assert.False(body.isKinematic);
        Assert.Equal(new Vector3(0, 8, 0), body.velocity);
        Assert.False(agent.enabled);
        Assert.Equal(new[] { "Hit", "KnockOff" }, animator.triggersSet);
        Assert.Equal(35, entity.health);

        // 35 health less 100 stops at 0, while the event still receives the full 100.
        entity.TakeDamage(100);
        Assert.Equal(0, entity.health);
        Assert.True(entity.IsDead);
        Assert.Equal(11, entity.gameObject.layer);
        Assert.Contains("Die", animator.triggersSet);
        Assert.Equal(new[] { 10f, 5f, 100f }, taken);
        // A dead entity is not healed.
        entity.Heal(10);
        Assert.Equal(0, entity.health);

        // Respawn restores full health, so 50 - 20 + 5 = 35, and a heal of 100 then stops at
        // healthMax 50.
        entity.Respawn();
        Assert.Equal(8, entity.gameObject.layer);
        entity.TakeDamage(20);
        entity.Heal(5);
        Assert.Equal(35, entity.health);
        entity.Heal(100);
        Assert.Equal(50, entity.health);
    }

    /// <summary>
    /// A second EnemyManager loses its component while its GameObject stays active, and the static
    /// instance stays the first one.
    /// </summary>
    [Fact]
    public void SingletonKeepsTheFirstInstance()
    {
        GameObject first = Make("EnemyManager");
        var kept = first.AddComponent<EnemyManager>();
        first.SetActive(true);
        GameObject second = Make("EnemyManager2");
        second.AddComponent<EnemyManager>();
        second.SetActive(true);
        Assert.Same(kept, EnemyManager.instance);
        Assert.Null(second.GetComponent<EnemyManager>());
        Assert.True(second.activeSelf);
    }

    /// <summary>
    /// GameOver sent one second after GameStart must leave no active enemies three seconds later.
    /// The arrow launcher is disabled, so Unity runs no Update of its own for it.
    /// </summary>
    [Fact]
    public void GameOverBeforeTheFirstWaveStopsIt()
    {
        Make("Hero", "Player").SetActive(true);
        GameObject managerObject = Make("EnemyManager");
        var launcher = Child(managerObject, "ArrowLauncher").AddComponent<ArrowLauncher>();
        launcher.enabled = false;
        var manager = managerObject.AddComponent<EnemyManager>();
        manager.arrowLauncher = launcher;
        manager.spawnPoints = new[] { new Vector3(1300, 0, 0) };
        manager.Enemies = new[] { Make("Grunt") };
        managerObject.SetActive(true);
        manager.SendMessage("GameStart");
        Seconds(1);
        manager.SendMessage("GameOver");
        Seconds(3);
        Assert.Empty(EnemyManager.activeEnemies);
    }

    /// <summary>
    /// Counts DashAttackStart calls that arrive by message name.
    /// </summary>
    private class DashReceiver : MonoBehaviour
    {
        public int count;

        void DashAttackStart()
        {
            count++;
        }
    }

    /// <summary>
    /// The message is sent to the child that holds FrameEventManager and must reach the receiver on
    /// its parent exactly once.
    /// </summary>
    [Fact]
    public void FrameEventIsSentOnToTheCharacter()
    {
        GameObject character = Make("Character");
        var receiver = character.AddComponent<DashReceiver>();
        GameObject model = Child(character, "Model");
        model.AddComponent<FrameEventManager>();
        character.SetActive(true);
        model.SendMessage("DashAttackStart");
        Assert.Equal(1, receiver.count);
    }

    /// <summary>
    /// Respawn is repeated 100 times per wave and the resulting healthMax and dash setting are
    /// collected. Waves 4 to 5 should give every whole value from 30 to 49, with dash always off.
    /// Waves 6 to 10 should give every value from 50 to 79, with dash both on and off. Waves 11 to
    /// 12 should give only 100, with dash always on.
    /// </summary>
    [Fact]
    public void EnemyRespawnScalesWithTheWave()
    {
        GameObject managerObject = Make("EnemyManager");
        var manager = managerObject.AddComponent<EnemyManager>();
        managerObject.SetActive(true);
        GameObject hero = Make("Hero", "Player");
        hero.SetActive(true);
        // The 40 given here is replaced by each respawn's wave-based value.
        Entity entity = Fighter("Arashi", "Enemy", new Vector3(1200, 0, 0), 40);
        GameObject body = entity.gameObject;
        body.AddComponent<NavMeshAgent>();
        body.AddComponent<AudioSource>().playOnAwake = false;
        var controller = body.AddComponent<EnemyController>();
        controller.Decoration = Enumerable.Range(0, 4).Select(i => Child(body, "Decoration" + i)).ToArray();
        body.SetActive(true);
        // A fixed seed makes the draws behind these ranges repeat exactly from run to run.
        Random.InitState(7);
        var healths = new List<float>();
        var noDash = new List<bool>();
        // Clears both lists, so each call's checks see only its own waves. Every respawn must also
        // refill health, stun the enemy, target the Player-tagged hero and show exactly one of the
        // first two decorations.
        void Respawns(int from, int to)
        {
            healths.Clear();
            noDash.Clear();
            for (int wave = from; wave <= to; wave++)
            {
                manager.Wave = wave;
                for (int i = 0; i < 100; i++)
                {
                    controller.Respawn();
                    healths.Add(entity.healthMax);
                    noDash.Add(controller.dashAttack_Disable);
                    Assert.Equal(entity.healthMax, entity.health);
                    Assert.True(entity.stiff);
                    Assert.Same(hero.transform, controller.target);
                    Assert.NotEqual(controller.Decoration[0].activeSelf, controller.Decoration[1].activeSelf);
                }
            }
        }

        Respawns(4, 5);
        Assert.Contains("Respawn", entity.m_Animator.triggersSet);
        Assert.Equal(Enumerable.Range(30, 20).Select(x => (float)x), healths.Distinct().OrderBy(x => x));
        Assert.DoesNotContain(false, noDash);
        Respawns(6, 10);
        Assert.Equal(Enumerable.Range(50, 30).Select(x => (float)x), healths.Distinct().OrderBy(x => x));
        Assert.Contains(false, noDash);
        Assert.Contains(true, noDash);
        Respawns(11, 12);
        Assert.Equal(new[] { 100f }, healths.Distinct());
        Assert.DoesNotContain(true, noDash);
    }
}
