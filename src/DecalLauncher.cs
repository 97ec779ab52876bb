/*
 * Places decal effects by raycasting from a point relative to this object while it is enabled.
 * OnEnable records the start time and the shot count and starts Check. Check calls the instance
 * Shoot every Interval seconds, either until Duration has passed or until TotalCount shots are
 * made. Each shot takes a decal from EffectManager and hands it to a static helper. Shoot always
 * places the decal, on the hit surface or else at the ray origin. TryShoot places it only on a hit
 * and otherwise recycles it.
 */
using System.Collections;
using UnityEngine;

public class DecalLauncher : MonoBehaviour
{
    [System.Serializable]
    public enum LaunchMode
    {
        Time,   // 在特定时长循环发射
        Count,  // 发射特定次数
    }

    public LaunchMode Mode;

    public string DecalEffectName;
    public int EffectIndex;

    public int TotalCount;

    public Vector3 LaunchDirection = Vector3.down;
    public Vector3 LaunchPoint = Vector3.zero;
    public float LaunchDistance = 1;

    public float Duration = 1;

    public float Interval = 0.25f;

    public bool CancelWhenNoHit;

    private int RestCount;

    private float ActiveTime;

    private void OnEnable()
    {
        ActiveTime = Time.time;

        RestCount = TotalCount;

        StartCoroutine(Check());
    }

    private IEnumerator Check()
    {
        switch (Mode)
        {
            case LaunchMode.Time:
                // The time is checked before each shot, so with Duration 1 and Interval 0.25 shots
                // fall at about 0, 0.25, 0.5 and 0.75 s, depending on frame timing.
                while (Time.time < ActiveTime + Duration)
                {
                    Shoot();
                    yield return new WaitForSeconds(Interval);
                }

                yield break;
            case LaunchMode.Count:
                // A TotalCount of 0 or less makes no shot.
                while (RestCount > 0)
                {
                    Shoot();
                    RestCount--;
                    yield return new WaitForSeconds(Interval);
                }

                yield break;
        }

    }

    /// <summary>
    /// 发射
    /// </summary>
    private void Shoot()
    {
        Vector3 originPoint = transform.position + transform.TransformDirection(LaunchPoint);
        // LaunchPoint and LaunchDirection are in this object's local space; TransformDirection
        // applies rotation only, so the offset ignores scale.
        Vector3 worldDirection = transform.TransformDirection(LaunchDirection.normalized);

        // The decal is fetched before the raycast, so in TryShoot a miss sends it straight back to
        // recycling.
        GameObject decal = EffectManager.GetEffect(DecalEffectName, EffectIndex);

        if (CancelWhenNoHit)
            TryShoot(decal, originPoint, worldDirection, transform.forward, LaunchDistance);
        else
            Shoot(decal, originPoint, worldDirection, transform.forward, LaunchDistance);
    }

    /// <summary>
    /// 发射贴花
    /// </summary>
    /// <param name="decal">欲发射的贴花</param>
    /// <param name="point">发射点</param>
    /// <param name="direction">击中检测方向</param>
    /// <param name="distance">检测距离</param>
    /// <param name="forward">世界朝向向量</param>
    public static void Shoot(GameObject decal, Vector3 point, Vector3 direction,
        Vector3 forward, float distance, bool autoActive = true, int layerMask = 64)
    {
        RaycastHit hitinfo;

        if (Physics.Raycast(point, direction, out hitinfo, distance, layerMask))
        {
            decal.transform.position = hitinfo.point;
            // The decal looks into the surface along the inverted normal. The launcher's forward,
            // projected onto the surface plane, serves as its up, so it lines up with the
            // launcher's facing.
            decal.transform.rotation = Quaternion.LookRotation(-hitinfo.normal,
                    Vector3.ProjectOnPlane(forward, -hitinfo.normal));
        }
        else
        {
            // On a miss the decal sits at the ray origin, facing along the ray.
            decal.transform.position = point;
            decal.transform.rotation = Quaternion.LookRotation(direction,
                    Vector3.ProjectOnPlane(forward, direction));
        }

        if (autoActive)
            decal.SetActive(true);
    }

    /// <summary>
    /// 尝试发射，存在击中结果时放置贴花，否则直接回收贴花
    /// </summary>
    /// <param name="decal">欲发射的贴花</param>
    /// <param name="point">发射点</param>
    /// <param name="direction">击中检测方向</param>
    /// <param name="distance">检测距离</param>
    /// <param name="forward">世界朝向向量</param>
    /// <returns>是否击中</returns>
    public static bool TryShoot(GameObject decal, Vector3 point, Vector3 direction,
        Vector3 forward, float distance, bool autoActive = true,
        bool autoRecycle = true, int layerMask = 64)
    {
        bool hit = false;

        RaycastHit hitinfo;

        if (Physics.Raycast(point, direction, out hitinfo, distance, layerMask))
        {
            decal.transform.position = hitinfo.point;
            decal.transform.rotation = Quaternion.LookRotation(-hitinfo.normal,
                    Vector3.ProjectOnPlane(forward, -hitinfo.normal));
            hit = true;

            if (autoActive)
                decal.SetActive(true);
        }
        else if (autoRecycle)
            decal.GetComponent<RecyclableGameObject>().Recycle();

        return hit;
    }
}
