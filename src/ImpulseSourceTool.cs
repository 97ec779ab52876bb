/*
 * Fires Cinemachine impulses from a source on the same object each time the object is enabled:
 * once, endlessly every intervalTime seconds, or totalCount times.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;

public class ImpulseSourceTool : MonoBehaviour
{
    [System.Serializable]
    public enum Type { Once = 0, Repeatedly = 1, RepeatedlyWithCount = 2 };
    public Type type;
    public float intervalTime;

    public int totalCount = 10;
    private int count;

    private CinemachineImpulseSource source;

    void Awake()
    {
        source = GetComponent<CinemachineImpulseSource>();
    }

    void OnEnable()
    {
        // Reset on every enable so each activation gets the full totalCount.
        count = totalCount;
        if (type == Type.Once)
        {
            source.GenerateImpulse();
        }
        else
        {
            StartCoroutine(Shake());
        }
    }

    IEnumerator Shake()
    {
        if (type == Type.Repeatedly)
        {
            while (true)
            {
                source.GenerateImpulse();
                yield return new WaitForSeconds(intervalTime);
            }
        }

        // Only RepeatedlyWithCount reaches this loop; a totalCount of 0 fires no impulse.
        while (count != 0)
        {
            source.GenerateImpulse();
            count--;
            yield return new WaitForSeconds(intervalTime);
        }
    }
}
