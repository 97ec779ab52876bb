/*
 * Shakes Cinemachine cameras while enabled by firing this object's impulse source every Interval
 * seconds. OnEnable resets the remaining count and starts Shake. Depending on Impulse, Shake stops
 * by elapsed time, by count, or when either of the two runs out first. Deactivating the object
 * stops the coroutine early, as Unity does for any coroutine.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;

public class ImpulseEffect : CommonEffect
{
    public enum ImpulseType
    {
        Time,               // 在特定时长内发射
        Count,              // 只发射一定次数
        TimeAndCount,       // 限制为特定时长+一定次数
    }

    public ImpulseType Impulse;

    public float Duration = 1;
    public float Interval = 0.1f;
    public int TotalCount = 10;

    private CinemachineImpulseSource Source;

    private int RestCount;

    private void Awake()
    {
        Source = GetComponent<CinemachineImpulseSource>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        RestCount = TotalCount;

        StartCoroutine(Shake());

    }

    private IEnumerator Shake()
    {
        switch (Impulse)
        {
            case ImpulseType.Time:

                // The time is checked before each impulse, so Duration 1 and Interval 0.1 give
                // about ten impulses, the exact number varying with frame timing.
                while (Time.time < ActiveTime + Duration)
                {
                    Source.GenerateImpulse();
                    yield return new WaitForSeconds(Interval);
                }

                yield break;
            case ImpulseType.Count:

                while (RestCount > 0)
                {
                    Source.GenerateImpulse();
                    // Each pass fires once and waits, so TotalCount 10 with Interval 0.1 spreads
                    // the impulses over about 0.9 s.
                    RestCount--;
                    yield return new WaitForSeconds(Interval);
                }

                yield break;
            case ImpulseType.TimeAndCount:

                // E.g. with Duration 1, Interval 0.1 and TotalCount 3, the count runs out first
                // and three impulses fire.
                while (Time.time < ActiveTime + Duration && RestCount > 0)
                {
                    Source.GenerateImpulse();
                    RestCount--;
                    yield return new WaitForSeconds(Interval);
                }

                yield break;
        }

    }
}
