/*
 * Hands out collider objects by asset name and index, pooling them for reuse. Awake fills a static
 * name table from the asset list. GetCollider looks up the name, picks a prefab by index, and
 * either reuses a pooled object with the matching name or instantiates a new one named after the
 * name plus the index. The Place methods call GetCollider, set a world or parent-relative
 * placement and optionally activate the object. Recycle deactivates the object, parents it under
 * the manager and returns it to the static pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColliderManager : Singleton<ColliderManager>
{
    public ColliderAssetList_SO ColliderAssetList;

    // 存放已经被加载的碰撞体
    private static Dictionary<string, ColliderData_SO> LoadedColliderList = new Dictionary<string, ColliderData_SO>();
    // 存放已被回收、可复用的碰撞体
    private static List<GameObject> Pool = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();

        // 将碰撞体资源加载器中的碰撞体资源放入名称字典中
        LoadColliders();
    }

    private void LoadColliders()
    {
        foreach (var item in ColliderAssetList.List)
        {
            // The table is static, so a later manager's Awake finds its names there already: the
            // first entry wins.
            if (!LoadedColliderList.ContainsKey(item.Name))
            {
                LoadedColliderList.Add(item.Name, item.Asset);
            }
        }
    }

    #region 获取碰撞体
    /// <summary>
    /// 不赋予碰撞体任何数据，需自行处理碰撞体的数据
    /// </summary>
    public static GameObject GetCollider(string name, int index = 0)
    {
        // For an unknown name TryGetValue leaves ColliderData null, so the check below logs an
        // error and null is returned.
        LoadedColliderList.TryGetValue(name, out ColliderData_SO ColliderData);

        GameObject collider = null;

        if (!ColliderData)
            Debug.LogError("欲获取的碰撞器" + name + "还未加载");
        else
        {
            if (index == -1)    // 随机获取一个碰撞体
                index = Random.Range(0, ColliderData.Clips.Length);

            // Pooled objects are matched by their name; e.g. name "Hit" with index 2 looks for an
            // object named "Hit2".
            GameObject spareCollider = Pool.Find(x => x.name == name + index);
            if (spareCollider == null)
            {
                // A new instance keeps the prefab's active state; only the Place methods activate
                // it.
                collider = Object.Instantiate(ColliderData.Clips[index]);
                collider.name = name + index;
            }
            else
            {
                Pool.Remove(spareCollider);
                collider = spareCollider;
            }
        }
        return collider;
    }

    /// <summary>
    /// 根据携带的碰撞体，放置在世界坐标上
    /// </summary>
    /// <param name="autoActive">是否自动激活</param>
    public static GameObject PlaceWorldCollider(string name, int index, Vector3 worldPos, Vector3 worldEuler, bool autoActive = true)
    {
        GameObject collider = GetCollider(name, index);
        if (collider)
        {
            collider.transform.position = worldPos;
            // Only position and rotation are set here, so a reused object keeps the scale it had
            // from its last use.
            collider.transform.eulerAngles = worldEuler;

            if (autoActive)
                collider.SetActive(true);
        }
        return collider;
    }


    /// <summary>
    /// 根据碰撞体携带的偏移值，作为局部偏移值，自动激活该对象
    /// </summary>
    public static GameObject PlaceAttachedCollider(string name, int index, Transform basis, bool autoActive = true)
    {
        GameObject collider = GetCollider(name, index);
        if (collider)
        {
            var commonCollider = collider.GetComponent<CommonCollider>();
            // The stored offset is rotated into basis's frame, and the angles are added to basis's
            // Euler angles; the object is not parented, so it does not follow basis afterwards.
            collider.transform.position = basis.position + basis.TransformDirection(commonCollider.Position);
            collider.transform.eulerAngles = basis.eulerAngles + commonCollider.EulerAngle;
            collider.transform.localScale = commonCollider.Scale;

            if (autoActive)
                collider.SetActive(true);
        }
        return collider;
    }

    /// <summary>
    /// 根据额外模拟的偏移值,作为局部偏移值，自动激活该对象
    /// </summary>
    public static GameObject PlaceAttachedCollider(string name, int index, Transform basis, Vector3 posOffset, Vector3 eulerOffset, bool autoActive = true)
    {
        GameObject collider = GetCollider(name, index);
        if (collider)
        {
            collider.transform.position = basis.position + basis.TransformDirection(posOffset);
            collider.transform.eulerAngles = basis.eulerAngles + eulerOffset;

            if (autoActive)
                collider.SetActive(true);
        }
        return collider;
    }

    /// <summary>
    /// 根据携带的碰撞体，作为局部坐标放在放置的物体的下方
    /// </summary>
    public static GameObject PlaceChildCollider(string name, int index, Transform parent, bool autoActive = true)
    {
        GameObject collider = GetCollider(name, index);
        if (collider)
        {
            var commonCollider = collider.GetComponent<CommonCollider>();
            // The parent is set first so that the local values written next are taken relative to
            // it.
            collider.transform.parent = parent;
            collider.transform.localPosition = commonCollider.Position;
            collider.transform.localEulerAngles = commonCollider.EulerAngle;
            collider.transform.localScale = commonCollider.Scale;

            if (autoActive)
                collider.SetActive(true);
        }
        return collider;
    }

    /// <summary>
    /// 不根据携带的碰撞体，指定局部坐标方式放在目标的下方
    /// </summary>
    public static GameObject PlaceChildCollider(string name, int index, Transform parent, Vector3 localPos, Vector3 localEuler, bool autoActive = true)
    {
        GameObject collider = GetCollider(name, index);
        if (collider)
        {
            // The object's scale is not changed in this overload.
            collider.transform.parent = parent;
            collider.transform.localPosition = localPos;
            collider.transform.localEulerAngles = localEuler;

            if (autoActive)
                collider.SetActive(true);
        }
        return collider;
    }
    #endregion

    #region 回收碰撞体
    public static void Recycle(GameObject collider)
    {
        // Parenting under the manager means a pooled object no longer follows its previous parent.
        collider.SetActive(false);

        collider.transform.parent = instance.transform;

        Pool.Add(collider);
    }
    #endregion
}
