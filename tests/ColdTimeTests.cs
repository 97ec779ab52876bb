/*
 * Runs both cooldown timers on game time: ColdTime counts down once started and is zeroed by a
 * refresh, while DelayColdTime reads -1 until its delay has passed.
 */
using Xunit;

public class ColdTimeTests : World
{
    [Fact]
    public void CoolsDownAsGameTimeMoves()
    {
        var cold = new ColdTime(1);
        Assert.Equal(0, cold.GetRestTime());
        Frames(1);
        cold.StartCold();
        Assert.Equal(1, cold.GetRestTime(), 3);
        Seconds(0.5f);
        Assert.InRange(cold.GetRestTime(), 0.45f, 0.55f);
        cold.RefreshColdTime();
        Assert.Equal(0, cold.GetRestTime());

        var delayed = new DelayColdTime(1);
        delayed.StartCold(0.5f);
        Assert.Equal(-1, delayed.GetRestTime());
        Seconds(0.6f);
        // 0.6 s less the 0.5 s delay leaves 0.1 s of the 1 s cooldown spent, so about 0.9 remains.
        Assert.InRange(delayed.GetRestTime(), 0.85f, 0.95f);
        Seconds(1);
        Assert.Equal(0, delayed.GetRestTime());
    }
}
