/*
 * Plays the example as its own process through Run, feeding it a script of seed, press, hold,
 * turn, wait and show commands, and checks the key=value lines that each show prints. Scripts used
 * by several facts sit in static Lazy fields, so each runs at most once, on first use. Show
 * indices count from zero in script order. The helpers at the end turn show text into values: Vec
 * reads coordinates, Distance and Heading work in the x–z plane, Field and Health read one enemy
 * line, Count reads a pooled-object list, and Skill reads one key's cooldown from the hud line.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One test per job of the game, each playing the example with a short input script and reading
/// what it prints. Runs that serve several jobs are made once, when first needed.
/// </summary>
public class JobTests
{
    // Stab, stab, tornado on the enemy from F1, then it lands, gets up and is finished off.
    static readonly Lazy<Run> tornado = new Lazy<Run>(() => new Run(@"seed 29
press Space
wait 1.2
press F1
turn -3
hold W 1.5
show
press Mouse1
wait 0.6
show
press Mouse1
wait 0.6
show
press Mouse1
wait 0.3
show
wait 2.5
show
wait 1.5
press Mouse0
wait 0.3
show
wait 5
show
"));

    // Every skill in turn: R with nothing knocked up, Q twice and the tornado, R, W, E, W again.
    static readonly Lazy<Run> skills = new Lazy<Run>(() => new Run(@"seed 29
press Space
wait 1.2
press F1
turn -3
hold W 1.5
press R
wait 0.1
show
press Mouse1
wait 0.1
show
wait 0.5
press Mouse1
wait 0.6
press Mouse1
wait 0.4
show
press R
wait 0.3
show
wait 1.5
show
press Q
wait 0.1
show
wait 0.5
press Space
wait 0.1
show
wait 0.15
show
wait 5
press Q
wait 0.1
show
wait 20
show
"));

    // The combo on the enemy from F1 and the wave beside it, a pause of 4.5 s, then four swings.
    static readonly Lazy<Run> combo = new Lazy<Run>(() => new Run(@"seed 1
press Space
wait 1.2
press F1
turn 177
hold W 1.2
show
press Mouse0
wait 0.25
show
wait 0.3
press Mouse0
wait 0.25
show
wait 4.5
show
press Mouse0
wait 0.25
show
wait 0.3
press Mouse0
wait 0.55
press Mouse0
wait 0.55
press Mouse0
wait 0.25
show
"));

    // One swing at nothing, then the wind wall, watched until all they made is gone.
    static readonly Lazy<Run> swing = new Lazy<Run>(() => new Run(@"seed 3
press Space
wait 1.2
press Mouse0
wait 0.25
show
wait 0.25
show
wait 0.4
show
wait 0.4
show
press Q
wait 0.1
show
wait 1.2
show
wait 2.5
show
wait 0.5
show
"));

    // Running squares until after the fifth wave (62 s), with F1 once.
    static readonly Lazy<Run> waves = new Lazy<Run>(() => new Run(@"seed 5
press Space
wait 1.2
show
wait 2
show
hold W 9
show
press F1
wait 0.1
show
hold D 9
show
hold S 9
hold A 9
show
hold W 9
show
hold D 9
hold S 4
show
hold S 1
show
wait 1
show
hold A 3
show
"));

    [Fact]
    public void StartOfPlay()
    {
        // No Space is pressed, so the intro plays out. Shows fall at about 4, 4.5, 5.2 and 7.2 s,
        // and control must return between the second and third shows.
        var run = new Run("seed 3\nwait 4\nshow\nhold W 0.5\nshow\nwait 0.7\nshow\nwait 2\nshow\n");
        Assert.Equal("False", run.Value(0, "hero", "canControl"));
        Assert.Empty(run.Enemies(0));
        // The start line carries its time in square brackets. Only one may appear, and its time
        // must lie within 50 ms after 4 s.
        var start = Regex.Matches(run.Output, @"\[([0-9.]+)\] 游戏开始");
        Assert.Single(start);
        Assert.InRange(float.Parse(start[0].Groups[1].Value, CultureInfo.InvariantCulture), 4f, 4.05f);
        // The dance: no control and no movement for the first second.
        Assert.Equal("False", run.Value(1, "hero", "canControl"));
        // Vec compares all three coordinates, so holding W during the dance must not move the hero
        // at all.
        Assert.Equal(Vec(run.Value(0, "hero", "pos")), Vec(run.Value(1, "hero", "pos")));
        Assert.Equal("True", run.Value(2, "hero", "canControl"));
        Assert.Empty(run.Enemies(2));
        // Enemies first appear between 5.2 and 7.2 s.
        Assert.NotEmpty(run.Enemies(3));
    }

    [Fact]
    public void MovingAndTurningTheCamera()
    {
        // Space plus 1.2 s skips the intro. Show 3 follows the 90-degree turn, and every other
        // show follows a half-second hold.
        var run = new Run("seed 3\npress Space\nwait 1.2\nshow\nhold W 0.5\nshow\nhold W 0.5\nshow\nturn 90\nshow\nhold W 0.5\nshow\nhold W 0.5\nshow\nhold D 0.5\nshow\n");
        // cameraX is the camera yaw in degrees: it is 100 here and 190 after turn 90.
        Assert.Equal(100, run.Number(0, "hud", "cameraX"));
        Assert.True(Moved(run, 0, 1) > 2);
        // Forward is along the camera's yaw.
        Assert.InRange(run.Number(2, "hero", "facing"), 98, 102);
        // Heading is the direction of travel: atan2(dx, dz) in degrees, 0 along +z and 90 along
        // +x. For example, dx=1 and dz=0 gives 90.
        Assert.InRange(Heading(run, 1, 2), 97, 103);
        Assert.True(Moved(run, 1, 2) > 3);
        Assert.Equal(190, run.Number(3, "hud", "cameraX"));
        Assert.InRange(run.Number(5, "hero", "facing"), 188, 192);
        Assert.InRange(Heading(run, 4, 5), 185, 195);
        Assert.True(Moved(run, 4, 5) > 3);
        // D is a quarter turn right of the camera.
        Assert.InRange(run.Number(6, "hero", "facing"), 275, 285);
        Assert.True(Moved(run, 5, 6) > 2);
    }

    [Fact]
    public void AttackComboHitsEnemy()
    {
        // Show 0 comes before any swing and shows 1–2 after the first two swings. Show 3 follows
        // the 4.5 s pause, show 4 its next swing, and show 5 the three swings after that.
        Run run = combo.Value;
        // Each swing takes 10 from the enemy: 30, 20, 10, then 0 at show 4.
        Assert.Equal(30, Health(run.Enemies(0)[0]));
        Assert.Equal(1, Count(run, 1, "effects", "Yasuo0_A0"));
        Assert.Equal(1, Count(run, 1, "colliders", "Yasuo_A0"));
        Assert.Equal(20, Health(run.Enemies(1)[0]));
        Assert.Equal(1, Count(run, 2, "effects", "Yasuo0_A1"));
        Assert.Equal(10, Health(run.Enemies(2)[0]));
        // After the sheath the combo starts again at its first swing; the fourth swing follows.
        Assert.Equal(1, Count(run, 4, "effects", "Yasuo0_A0"));
        Assert.Equal(0, Health(run.Enemies(4)[0]));
        Assert.Equal(1, Count(run, 5, "effects", "Yasuo0_A3"));
    }

    [Fact]
    public void QStacksAndTornado()
    {
        // Show 0 follows the approach, and shows 1–3 each follow a Mouse1 stab.
        Run run = tornado.Value;
        Assert.Equal("0", run.Value(0, "hero", "Q"));
        Assert.Equal("1", run.Value(1, "hero", "Q"));
        Assert.Equal(32, Health(run.Enemies(1)[0]));
        Assert.Equal("2", run.Value(2, "hero", "Q"));
        Assert.DoesNotContain("hidden", run.Value(2, "hud", "Qstage"));
        // The third stab spends both stacks on the tornado: the count returns to 0 and the stage
        // icon hides again.
        Assert.Equal("0", run.Value(3, "hero", "Q"));
        Assert.Contains("hidden", run.Value(3, "hud", "Qstage"));
        Assert.Equal(1, Count(run, 3, "effects", "Yasuo0_Q2"));
        Assert.Equal(1, Count(run, 3, "effects", "Yasuo0_Q1"));
        Assert.Equal(1, Count(run, 3, "colliders", "Yasuo_Q2"));
        string target = run.Enemies(3)[0];
        Assert.Equal("True", Field(target, "knockOff"));
        // Layer 7 marks an airborne enemy; EnemyBehaviour expects 8 after landing and 11 on death.
        Assert.Equal("7", Field(target, "layer"));
        // Index 1 of a position is its height.
        Assert.True(Vec(Field(target, "pos"))[1] > 0.5f);
    }

    [Fact]
    public void EDashAndDashQ()
    {
        // Here Space, pressed during play, starts the E dash, and Mouse1 during the dash casts the
        // dash Q.
        var run = new Run("seed 1\npress Space\nwait 1.2\npress F1\nturn 177\nhold W 1.2\nshow\npress Space\nwait 0.1\nshow\npress Mouse1\nwait 0.2\nshow\n");
        float[] hero = Vec(run.Value(0, "hero", "pos"));
        float[] enemy = Vec(Field(run.Enemies(0)[0], "pos"));
        // Same bearing formula as Heading, measured from the hero to the enemy at show 0.
        float bearing = (float)(Math.Atan2(enemy[0] - hero[0], enemy[2] - hero[2]) * 180 / Math.PI + 360) % 360;
        // The dash turns to the nearest enemy ahead rather than along the camera.
        Assert.Equal("True", run.Value(1, "hero", "E_Dashing"));
        Assert.InRange(run.Number(1, "hero", "facing"), bearing - 3, bearing + 3);
        Assert.True(run.Number(1, "draws", "draws") > 0);
        Assert.Equal(1, Count(run, 1, "effects", "Yasuo0_E1"));
        Assert.Equal(20, Health(run.Enemies(1)[0]));
        Assert.Equal("False", run.Value(2, "hero", "E_Dashing"));
        // The dash ends on the enemy, within 1 unit in x–z.
        Assert.True(Distance(Vec(run.Value(2, "hero", "pos")), enemy) < 1);
        Assert.Equal(1, Count(run, 2, "effects", "Yasuo0_Q4"));
        Assert.Equal(1, Count(run, 2, "colliders", "Yasuo_Q3"));
        // The dash Q takes the enemy from 20 to 5 and adds one stack.
        Assert.Equal(5, Health(run.Enemies(2)[0]));
        Assert.Equal("1", run.Value(2, "hero", "Q"));
    }

    [Fact]
    public void UltimateOnKnockedUpEnemy()
    {
        // In this script Mouse1 is the skill shown as Q, the Q key is the one shown as W (the wind
        // wall), and Space is E. Shows 0–2 cover R, a stab and the tornado. Shows 3–4 cover R,
        // show 5 the wind wall, shows 6–7 the dash, show 8 the second wind wall and show 9 the 20
        // s wait.
        Run run = skills.Value;
        // Nothing knocked up: R does nothing and does not cool down.
        Assert.Equal("False", run.Value(0, "hero", "R_Releasing"));
        // An empty text means no cooldown is running.
        Assert.Equal("", Skill(run, 0, 'R').Text);
        Assert.Equal("True", Field(run.Enemies(2)[0], "knockOff"));
        Assert.Equal("True", run.Value(3, "hero", "R_Releasing"));
        Assert.Equal(1, Count(run, 3, "colliders", "Yasuo_R0"));
        Assert.Equal(1, Count(run, 3, "effects", "Yasuo0_R1"));
        // 0.3 s into a 60 s cooldown leaves 59.7, and the text drops the fraction.
        Assert.Equal("59", Skill(run, 3, 'R').Text);
        Assert.True(Health(run.Enemies(3)[0]) < Health(run.Enemies(2)[0]));
        Assert.Equal("False", run.Value(4, "hero", "R_Releasing"));
        Assert.Equal(1, Count(run, 4, "sounds", "Yasuo0SE_R_Final"));
    }

    [Fact]
    public void SkillCooldownsOnHud()
    {
        Run run = skills.Value;
        // 0.1 s into a 0.5 s cooldown leaves 0.4 s. The mask is the remaining fraction, 0.4/0.5 =
        // 0.80, and under a second the text keeps one decimal.
        Assert.Equal(("0.80", "0.4"), Text(Skill(run, 1, 'Q')));
        Assert.True(Skill(run, 3, 'R').Mask >= 0.98f);
        Assert.Equal("59", Skill(run, 3, 'R').Text);
        Assert.True(Skill(run, 5, 'W').Mask >= 0.99f);
        Assert.Equal("19", Skill(run, 5, 'W').Text);
        // E counts down only after the dash.
        Assert.Equal(0, Skill(run, 6, 'E').Mask);
        Assert.True(Skill(run, 7, 'E').Mask > 0);
        // W again while cooling: no wind wall.
        Assert.Equal(("0.70", "14"), Text(Skill(run, 8, 'W')));
        Assert.Equal(0, Count(run, 8, "sounds", "Yasuo0SE_W_Generate"));
        foreach (char key in "QWE")
        {
            Assert.Equal(("0.00", ""), Text(Skill(run, 9, key)));
        }
        // 27.75 s after R, 60 − 27.75 = 32.25 remains: mask 0.54, text 32.
        Assert.Equal(("0.54", "32"), Text(Skill(run, 9, 'R')));
    }

    [Fact]
    public void ComboCounter()
    {
        Run run = combo.Value;
        Assert.Equal("", run.Value(0, "hud", "combo"));
        Assert.Equal("1 Combo", run.Value(1, "hud", "combo"));
        Assert.Equal(0.04f, Colour(run, 1)[0], 3);
        // The second swing hits both enemies, so the count goes 1 then 1 + 2 = 3.
        Assert.Equal("3 Combo", run.Value(2, "hud", "combo"));
        // Four seconds without a hit: the count starts again.
        Assert.Equal("2 Combo", run.Value(4, "hud", "combo"));
        Assert.Equal("5 Combo", run.Value(5, "hud", "combo"));
        // Cyan toward yellow: red grows by 1/25 a hit.
        Assert.Equal(0.2f, Colour(run, 5)[0], 3);
        Assert.True(Colour(run, 5)[2] < Colour(run, 1)[2]);
    }

    [Fact]
    public void HealthBars()
    {
        Run run = combo.Value;
        for (int i = 0; i < run.Shows.Length; i++)
        {
            // The hero bar's fill is health divided by 100.
            Assert.Equal(run.Number(i, "hero", "health") / 100, run.Number(i, "hud", "heroBar"), 2);
        }
        Assert.Equal(1, run.Number(0, "hud", "heroBar"));
        Assert.True(run.Number(3, "hud", "heroBar") < 1);
        Assert.Equal(0, run.Number(0, "hud", "enemyBars"));
        Assert.Equal(1, run.Number(1, "hud", "enemyBars"));
        Assert.Equal(2, run.Number(2, "hud", "enemyBars"));
        // Hidden 3 s after the last change, and at once for the dead.
        Assert.Equal(0, run.Number(3, "hud", "enemyBars"));
        // At show 4 the first enemy is dead, so only the bar of the other enemy that was hit
        // shows.
        Assert.Equal(1, run.Number(4, "hud", "enemyBars"));
    }

    [Fact]
    public void EnemyBehaviour()
    {
        Run run = tornado.Value;
        float[] hero = Vec(run.Value(1, "hero", "pos"));
        // Chase: the wave closes in.
        Assert.True(run.Enemies(1).Max(x => Distance(Vec(Field(x, "pos")), hero)) > 15);
        Assert.True(run.Enemies(5).Max(x => Distance(Vec(Field(x, "pos")), hero)) < 8);
        // Attack.
        Assert.True(run.Number(6, "hero", "health") < run.Number(1, "hero", "health"));
        Assert.True(run.Number(1, "hero", "health") < 100);
        // Hurt.
        Assert.True(Health(run.Enemies(1)[0]) < Health(run.Enemies(0)[0]));
        Assert.Equal("True", Field(run.Enemies(1)[0], "stiff"));
        // Knocked up, then landed and getting up.
        Assert.Equal("True", Field(run.Enemies(3)[0], "knockOff"));
        string landed = run.Enemies(4)[0];
        Assert.Equal("False", Field(landed, "knockOff"));
        Assert.Equal(0, Vec(Field(landed, "pos"))[1], 2);
        Assert.Equal("8", Field(landed, "layer"));
        Assert.Equal("True", Field(landed, "stiff"));
        // Death, and gone 5 s later.
        Assert.Equal(0, Health(run.Enemies(5)[0]));
        Assert.Equal("11", Field(run.Enemies(5)[0], "layer"));
        // Five seconds after the death, one enemy is gone, and none left has 0 health.
        Assert.Equal(run.Enemies(5).Length - 1, run.Enemies(6).Length);
        Assert.DoesNotContain(run.Enemies(6), x => Health(x) == 0);
    }

    [Fact]
    public void WavesF1AndArrowLauncher()
    {
        Run run = waves.Value;
        // Shows fall at about 1.2, 3.2, 12.2, 12.3, 21.3, 39.3, 48.3, 61.3, 62.3, 63.3 and 66.3 s.
        int[] count = Enumerable.Range(0, run.Shows.Length).Select(i => run.Enemies(i).Length).ToArray();
        Assert.Equal(0, count[0]);
        Assert.InRange(count[1], 4, 6);
        Assert.Equal(count[1], count[2]);
        // F1 adds exactly one enemy.
        Assert.Equal(count[2] + 1, count[3]);
        Assert.True(count[4] >= count[3] + 4);
        Assert.True(count[5] >= count[4] + 4);
        Assert.True(count[6] >= count[5] + 4);
        Assert.True(count[8] >= count[7] + 4);
        for (int i = 0; i <= 7; i++)
        {
            Assert.Equal(0, Count(run, i, "effects", "Item0"));
        }
        // Arrows first show at 62.3 s, after the wave due at 62 s.
        Assert.True(Count(run, 8, "effects", "Item0") > 0);
    }

    [Fact]
    public void ArrowsAndBeamDecals()
    {
        Run run = waves.Value;
        Assert.Equal(1, Count(run, 8, "effects", "Item1"));
        Assert.True(Count(run, 8, "effects", "BeamDecal0") > 0);
        Assert.True(Count(run, 9, "effects", "BeamDecal0") > Count(run, 8, "effects", "BeamDecal0"));
        // 4.3 s after the volley, past an arrow's 4 s of flight: only arrows that struck remain.
        Assert.True(Count(run, 10, "effects", "Item0") > 0);
        Assert.Equal(0, Count(run, 10, "effects", "BeamDecal0"));
        Assert.Equal(0, Count(run, 10, "effects", "Item1"));
    }

    [Fact]
    public void DeathRestartAndQuit()
    {
        // Show 0 comes at 39.5 s with the hero dead. Show 1 follows the first Return, show 2 the
        // second, shows 3–5 follow the new start, and Escape precedes the sixth show.
        var run = new Run("seed 2\npress Space\nwait 39.5\nshow\npress Return\nwait 0.1\nshow\nwait 1\npress Return\nwait 0.1\nshow\npress Space\nwait 1.2\nshow\nwait 2.3\nshow\nwait 3\nshow\npress Escape\nwait 1\nshow\n");
        Assert.Equal("True", run.Value(0, "hero", "dead"));
        Assert.Equal("True", run.Value(0, "hud", "gameOver"));
        Assert.Equal(0, run.Number(0, "hero", "health"));
        // Enter within a second of the last hit is ignored.
        Assert.Equal("True", run.Value(1, "hero", "dead"));
        // Each Shows entry runs from its show up to the next one. So the message found in entry 1
        // was printed after show 1, on the second Return.
        Assert.DoesNotContain("游戏准备重新开始", run.Shows[0]);
        Assert.Contains("游戏准备重新开始", run.Shows[1]);
        Assert.Equal("False", run.Value(2, "hero", "dead"));
        Assert.Equal("False", run.Value(2, "hero", "canControl"));
        Assert.Equal("False", run.Value(2, "hud", "gameOver"));
        Assert.Equal(100, run.Number(2, "hero", "health"));
        Assert.Empty(run.Enemies(2));
        // One start line for the first play and one after the restart.
        Assert.Equal(2, Regex.Matches(run.Output, "游戏开始").Count);
        Assert.Equal("True", run.Value(3, "hero", "canControl"));
        // The next wave, taken from the pool the restart filled, comes on.
        Assert.NotEmpty(run.Enemies(4));
        // Zip pairs the enemies by their order in shows 4 and 5; each must move over 1 unit in
        // those 3 s.
        Assert.All(run.Enemies(4).Zip(run.Enemies(5)), x => Assert.True(Distance(Vec(Field(x.First, "pos")), Vec(Field(x.Second, "pos"))) > 1));
        // Escape ends the run: the last show prints nothing.
        Assert.Equal(6, run.Shows.Length);
    }

    [Fact]
    public void Sounds()
    {
        // Shows fall at about 0.25, 0.5, 0.9 and 1.3 s after the swing. Then come shows at 0.1,
        // 1.3, 3.8 and 4.3 s after the Q key.
        Run run = swing.Value;
        Assert.Equal(1, Count(run, 0, "sounds", "Yasuo0SE_A"));
        Assert.Equal(1, Count(run, 2, "sounds", "Yasuo0SE_A"));
        Assert.Equal(0, Count(run, 3, "sounds", "Yasuo0SE_A"));
        Assert.Equal(1, Count(run, 4, "sounds", "Yasuo0SE_W_Generate"));
        // The wind wall's sound has its own life of 3.5 s; the others last as long as their clip.
        Assert.Equal(0, Count(run, 5, "sounds", "Yasuo0SE_W_Generate"));
        Assert.Equal(1, Count(run, 5, "sounds", "Yasuo0SE_WindWall"));
        Assert.Equal(0, Count(run, 6, "sounds", "Yasuo0SE_WindWall"));
    }

    [Fact]
    public void EffectAndColliderPooling()
    {
        Run run = swing.Value;
        Assert.Equal(1, Count(run, 0, "effects", "Yasuo0_A0"));
        Assert.Equal(1, Count(run, 0, "colliders", "Yasuo_A0"));
        Assert.Equal(1, Count(run, 1, "effects", "Yasuo0_A0"));
        // At 0.5 s the swing's collider is already back in the pool, while its effect is not.
        Assert.Equal(0, Count(run, 1, "colliders", "Yasuo_A0"));
        Assert.Equal(0, Count(run, 2, "effects", "Yasuo0_A0"));
        Assert.Equal(1, Count(run, 4, "effects", "Yasuo0_W0"));
        Assert.Equal(1, Count(run, 6, "effects", "Yasuo0_W0"));
        Assert.Equal(0, Count(run, 7, "effects", "Yasuo0_W0"));
    }

    [Fact]
    public void CameraShakesAndSmallEffects()
    {
        // Show 2 follows the tornado, show 4 the ultimate, show 5 the wind wall and show 6 the
        // dash.
        Run run = skills.Value;
        Assert.Equal(0, run.Number(2, "draws", "impulses"));
        Assert.Equal(0, run.Number(2, "draws", "draws"));
        Assert.Equal(1, Count(run, 2, "effects", "Yasuo0_Q1"));
        Assert.True(run.Number(4, "draws", "impulses") > 0);
        Assert.Equal(0, Count(run, 4, "effects", "Yasuo0_Q1"));
        Assert.Equal(1, run.Number(5, "draws", "impulses"));
        Assert.Equal(0, run.Number(5, "draws", "draws"));
        Assert.True(run.Number(6, "draws", "draws") > 0);
        Assert.Equal(0, run.Number(6, "draws", "impulses"));
    }

    static float[] Vec(string text)
    {
        // Reads every signed decimal in order. For example, "(1.5, 0, -2)" gives [1.5, 0, -2].
        // There is no exponent form.
        return Regex.Matches(text, @"-?\d+(\.\d+)?").Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
    }

    static float Distance(float[] a, float[] b)
    {
        // Only indices 0 and 2 (x and z) count; height is ignored.
        return (float)Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[2] - b[2]) * (a[2] - b[2]));
    }

    static float Moved(Run run, int from, int to)
    {
        return Distance(Vec(run.Value(from, "hero", "pos")), Vec(run.Value(to, "hero", "pos")));
    }

    static float Heading(Run run, int from, int to)
    {
        float[] a = Vec(run.Value(from, "hero", "pos"));
        float[] b = Vec(run.Value(to, "hero", "pos"));
        return (float)(Math.Atan2(b[0] - a[0], b[2] - a[2]) * 180 / Math.PI + 360) % 360;
    }

    static string Field(string line, string key)
    {
        // Takes a parenthesised value or a run of non-spaces. It returns an empty string when the
        // key is absent, since the failed match's group is empty.
        return Regex.Match(line, "(^| )" + key + @"=(\([^)]*\)|\S+)").Groups[2].Value;
    }

    static float Health(string enemy)
    {
        // Health prints as "current/max"; only the part before the slash is kept.
        return float.Parse(Field(enemy, "health").Split('/')[0], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// How many of the named pooled object a show lists on its sounds, effects or colliders line.
    /// </summary>
    static int Count(Run run, int show, string kind, string name)
    {
        // First throws if the show has no line starting with the kind and a colon.
        string line = run.Shows[show].Split('\n').First(x => x.StartsWith(kind + ":"));
        // Items read "name xN". Requiring " x" right after the name keeps a longer name with the
        // same prefix from matching.
        string item = line.Substring(kind.Length + 1).Split(',').Select(x => x.Trim()).FirstOrDefault(x => x.StartsWith(name + " x"));
        // For "Yasuo0_A0 x2" the number after the name and " x" is 2. A name not listed counts as
        // 0.
        return item == null ? 0 : int.Parse(item.Substring(name.Length + 2));
    }

    static (float Mask, string Text) Skill(Run run, int show, char key)
    {
        string hud = run.Shows[show].Split('\n').First(x => x.StartsWith("hud"));
        // A skill prints as a space, the key, '=', the mask, then its text in quotes, as in
        // Q=0.8"0.4".
        Match match = Regex.Match(hud, " " + key + "=([0-9.]+)\"([^\"]*)\"");
        return (float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture), match.Groups[2].Value);
    }

    static (string, string) Text((float Mask, string Text) skill)
    {
        // Formatting the mask to two decimals lets tests compare exact strings, so 0.8 becomes
        // "0.80".
        return (skill.Mask.ToString("F2", CultureInfo.InvariantCulture), skill.Text);
    }

    static float[] Colour(Run run, int show)
    {
        string hud = run.Shows[show].Split('\n').First(x => x.StartsWith("hud"));
        // Only the first RGBA(...) on the hud line is read; index 0 is red and index 2 blue.
        return Vec(Regex.Match(hud, @"RGBA\([^)]*\)").Value);
    }
}
