/*
 * Drives the decal material's alpha in three phases measured from activation: a linear rise over
 * AppearTime, full opacity for LastTime, and then a linear fall over FadeTime. After that, Update
 * stops writing and the last value set remains.
 */
using UnityEngine;

public class DecalEffect : CommonEffect
{
    public float AppearTime = 0.5f;
    public float LastTime = 0.5f;
    public float FadeTime = 0.5f;

    private Material mat;

    private void Start()
    {
        mat = GetComponent<MeshRenderer>().material;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    private void Update()
    {
        if (Time.time <= ActiveTime + AppearTime)
        {
            // E.g. with AppearTime 0.5, alpha is 0.5 at 0.25 s after activation.
            mat.SetFloat("_Alpha", Mathf.Clamp((Time.time - ActiveTime) / AppearTime, 0, 1));
            return;
        }

        if (Time.time <= ActiveTime + AppearTime + LastTime)
        {
            mat.SetFloat("_Alpha", 1);
            return;
        }

        if (Time.time <= ActiveTime + AppearTime + LastTime + FadeTime)
        {
            // E.g. with all three times at 0.5, alpha is 1 - 0.25 / 0.5 = 0.5 at 1.25 s.
            mat.SetFloat("_Alpha", Mathf.Clamp(1 - (Time.time - ActiveTime - AppearTime - LastTime) / FadeTime, 0, 1));
            return;
        }
    }
}
