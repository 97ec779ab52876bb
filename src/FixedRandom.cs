/*
 * Draws each value from min to max inclusive once, in random order, before the list refills.
 */
using System.Collections.Generic;
using UnityEngine;

public class FixedRandom
{
    int min, max;
    List<int> rest = new List<int>();

    public FixedRandom(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    public int Get()
    {
        if (rest.Count == 0)
        {
            Reset();
        }
        int temp = rest[Random.Range(0, rest.Count)];
        rest.Remove(temp);
        return temp;
    }

    /// <summary>
    /// The new bounds are used only at the next refill.
    /// </summary>
    public void ResetRange(int min, int max)
    {
        this.min = min;
        this.max = max;
    }

    private void Reset()
    {
        for (int i = min; i <= max; i++)
        {
            rest.Add(i);
        }
    }
}
