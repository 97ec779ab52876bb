/*
 * Cooldown timers measured against Time.time. The base class starts at -coldTime, so a new timer
 * is ready at once. RefreshColdTime forces the timer ready until the next StartCold. DelayColdTime
 * waits delay seconds before the cooldown starts counting, and reports -1 while it waits.
 */
using UnityEngine;

public class ColdTime
{
    public float startColdTime { get; protected set; }
    public float coldTime;
    protected bool refresh;

    public ColdTime(float coldTime)
    {
        this.coldTime = coldTime;

        // Starting at -coldTime gives max(0, -c + c - t) = 0, so the timer is ready from the first
        // frame.
        startColdTime = -coldTime;
    }

    public void StartCold()
    {
        startColdTime = Time.time;

        refresh = false;
    }

    public virtual float GetRestTime()
    {
        if (refresh)
            return 0;
        else
            return Mathf.Max(0, startColdTime + coldTime - Time.time);
    }

    public void RefreshColdTime()
    {
        refresh = true;
    }
}

public class DelayColdTime : ColdTime
{
    public float delay;

    public DelayColdTime(float coldTime) : base(coldTime)
    { }

    public void StartCold(float delay = 0)
    {
        startColdTime = Time.time;
        this.delay = delay;
        refresh = false;
    }

    public override float GetRestTime()
    {
        if (refresh)
            return 0;
        else if (Time.time < startColdTime + delay)
            return -1;
        else
            return Mathf.Max(0, startColdTime + coldTime + delay - Time.time);
    }
}
