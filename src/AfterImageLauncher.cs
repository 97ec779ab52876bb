/*
 * Leaves fading snapshots of a skinned mesh behind it while enabled. OnEnable starts the Shoot
 * coroutine. Every Interval seconds, Shoot bakes the current pose into a pooled mesh, merges its
 * submeshes into one, and queues an Effect_AfterImage with its own copy of Material and the world
 * matrix of that moment. Each entry's alpha is tweened from 1 to 0 over FadeTime. Update draws
 * each queued mesh every frame with its current alpha; once alpha reaches 0 it returns the mesh to
 * the pool and destroys the material copy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AfterImageLauncher : CommonEffect
{
    public SkinnedMeshRenderer Origin;
    public float Duration;
    public float Interval;
    public float FadeTime;
    public Material Material;

    private int Layer;
    private List<Effect_AfterImage> EffectList = new List<Effect_AfterImage>();
    /// <summary>
    /// Static, so a mesh released by one launcher can be reused by any other; released meshes are
    /// returned here and not destroyed.
    /// </summary>
    private static List<Mesh> MeshPool = new List<Mesh>();
    private List<int> Temp = new List<int>();

    private void Update()
    {
        for (int i = 0; i < EffectList.Count; i++)
        {
            Effect_AfterImage effect = EffectList[i];

            if (effect.alpha == 0)
            {
                RecycleMesh(effect.mesh);
                effect.mesh = null;
                Destroy(effect.material);
                effect.material = null;
                // Removing shifts the later entries down one place, so i-- keeps the next entry
                // from being skipped.
                EffectList.Remove(effect);
                i--;
            }
            else
            {
                effect.material.SetFloat("_TotalAlpha", effect.alpha);
                Graphics.DrawMesh(effect.mesh, effect.matrix, effect.material, Layer);
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Covers the whole emission window plus the fade of the last image, with a small margin;
        // e.g. Duration 1 and FadeTime 0.5 give a Life of 1.6 s.
        Life = Duration + FadeTime + 0.1f;

        Layer = Origin.gameObject.layer;
        StartCoroutine(Shoot());
    }

    /// <summary>
    /// 以固定间隔烘焙当前蒙皮网格，生成逐渐淡出的残影
    /// </summary>
    private IEnumerator Shoot()
    {
        while (Time.time < ActiveTime + Duration)
        {
            Mesh mesh = GetSpareMesh();
            Origin.BakeMesh(mesh, true);

            Temp.Clear();
            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                Temp.AddRange(mesh.GetTriangles(i));

                // Each submesh is emptied and all collected indices go into submesh 0, because
                // DrawMesh in Update draws only submesh 0.
                mesh.SetTriangles((int[])null, i);
            }
            mesh.SetTriangles(Temp, 0);

            EffectList.Add(new Effect_AfterImage(
                    mesh,
                    new Material(Material),
                    Origin.transform.localToWorldMatrix,
                    FadeTime));

            // The time check comes before each bake, so with Duration 1 and Interval 0.25 about
            // four images are made, the exact number depending on frame timing.
            yield return new WaitForSeconds(Interval);
        }
    }

    private Mesh GetSpareMesh()
    {
        Mesh mesh = null;

        if (MeshPool.Count == 0)
        {
            mesh = new Mesh();

            mesh.name = "UseForAfterImage";
        }
        else
        {
            mesh = MeshPool[0];
            MeshPool.Remove(mesh);
        }

        return mesh;
    }

    private void RecycleMesh(Mesh mesh)
    {
        MeshPool.Add(mesh);
    }

    public class Effect_AfterImage
    {
        public Mesh mesh;
        public Material material;
        public Matrix4x4 matrix;
        public float alpha = 1;

        public Effect_AfterImage(Mesh mesh, Material material, Matrix4x4 matrix, float fadeTime)
        {
            this.mesh = mesh;
            this.material = material;
            this.matrix = matrix;

            this.alpha = 1;

            // The tween writes through the setter and ends on exactly 0, which is the value Update
            // waits for to release the entry.
            DOTween.To(() => alpha, x => alpha = x, 0, fadeTime);
        }
    }
}
