/*
 * Keeps a static table of named effect assets and a static pool of spawned effect objects. Awake
 * registers the configured list, and GetEffect then either reuses a pooled object named after the
 * effect name plus the clip index or instantiates that clip and gives it that name. The Play
 * methods place the returned object in world space, relative to a basis transform, or under a
 * parent, and activate it unless autoActive is false. Recycle deactivates an effect, parents it to
 * the manager and returns it to the pool, so the singleton instance must exist by then.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : Singleton<EffectManager>
{
    public EffectAssetList_SO EffectAssetList;

    protected override void Awake()
    {
        base.Awake();
        LoadEffects();
    }

    /// <summary>
    /// Static, so the table outlives the instance; LoadEffects skips a name it already holds, so
    /// the first entry wins, also across a second Awake in the same run.
    /// </summary>
    private static Dictionary<string, EffectData_SO> LoadedEffectList = new Dictionary<string, EffectData_SO>();
    /// <summary>
    /// Inactive effects waiting for reuse, found again only by their GameObject name.
    /// </summary>
    private static List<GameObject> Pool = new List<GameObject>();

    /// <summary>
    /// 加载所有特效
    /// </summary>
    private void LoadEffects()
    {
        // EffectAssetList and its List must be assigned before Awake calls this.
        foreach (var element in EffectAssetList.List)
        {
            if (!LoadedEffectList.ContainsKey(element.Name))
            {
                LoadedEffectList.Add(element.Name, element.Asset);
            }
        }
    }

    /// <summary>
    /// 加载特效
    /// </summary>
    /// <param name="name">特效名</param>
    /// <param name="index">播放哪个特效 [-1]随机</param>
    /// <returns></returns>
    public static GameObject GetEffect(string name, int index = 0)
    {
        EffectData_SO theEffect;
        // An unknown name leaves theEffect null, so the branch below logs an error and null is
        // returned.
        LoadedEffectList.TryGetValue(name, out theEffect);
        GameObject obj = null;

        if (!theEffect)
        {
            Debug.LogError("欲获取的特效" + name + "还未加载");
        }
        else
        {
            if (index == -1)
            {
                // Integer Random.Range excludes its maximum, so with 3 clips this picks 0, 1 or 2.
                index = Random.Range(0, theEffect.Clips.Length);
            }
            // The pool key is the effect name plus the index, so clip 2 of "Hit" is pooled as
            // "Hit2".
            GameObject found = Pool.Find(x => x.name == name + index.ToString());
            if (found == null)
            {
                // Apart from -1, index must lie between 0 and Clips.Length - 1.
                obj = Instantiate(theEffect.Clips[index]);
                obj.name = name + index.ToString();
            }
            else
            {
                // Taken out of the pool so the same object is not handed out twice.
                Pool.Remove(found);
                obj = found;
            }
        }
        return obj;
    }

    /// <summary>
    /// 播放世界特效
    /// </summary>
    /// <returns></returns>
    public static GameObject PlayWorldEffect(string name, int index, Vector3 worldPos, Vector3 worldEuler, bool autoActive = true)
    {
        GameObject obj = GetEffect(name, index);
        // obj is null when the name is not loaded, so nothing is moved or activated.
        if (obj)
        {
            obj.transform.position = worldPos;
            obj.transform.eulerAngles = worldEuler;
            if (autoActive)
            {
                obj.SetActive(true);
            }
        }
        return obj;
    }

    /// <summary>
    /// 播放属于某物体的特效
    /// </summary>
    /// <param name="name">特效名</param>
    /// <param name="index">播放哪个特效 [-1]随机</param>
    /// <param name="basis">基准点</param>
    /// <param name="autoActive">播放时是否自动激活</param>
    /// <returns></returns>
    public static GameObject PlayAttachedEffect(string name, int index, Transform basis, bool autoActive = true)
    {
        GameObject obj = GetEffect(name, index);
        if (obj)
        {
            // The prefab must carry a CommonEffect; its Position is an offset along basis's axes,
            // so with basis turned 90 degrees about y, (0, 0, 1) becomes (1, 0, 0) in world space.
            CommonEffect Values = obj.GetComponent<CommonEffect>();
            obj.transform.position = basis.position + basis.TransformDirection(Values.Position);
            // Euler angles are added axis by axis instead of being combined as rotations.
            obj.transform.eulerAngles = basis.eulerAngles + Values.EulerAngle;
            obj.transform.localScale = Values.Scale;
            if (autoActive)
            {
                obj.SetActive(true);
            }
        }
        return obj;
    }

    /// <summary>
    /// 播放属于某物体的特效
    /// </summary>
    /// <param name="basis">基准点</param>
    /// <param name="posOffset">相对基准点的位置偏移量</param>
    /// <param name="eulerOffset">相对基准点的欧拉角偏移量</param>
    /// <param name="autoActive">播放时是否自动激活</param>
    /// <returns></returns>
    public static GameObject PlayAttachedEffect(string name, int index, Transform basis, Vector3 posOffset, Vector3 eulerOffset, bool autoActive = true)
    {
        GameObject obj = GetEffect(name, index);
        if (obj)
        {
            // posOffset is turned from basis's local axes into world space, as in the overload
            // above.
            obj.transform.position = basis.position + basis.TransformDirection(posOffset);
            obj.transform.eulerAngles = basis.eulerAngles + eulerOffset;
            if (autoActive)
            {
                obj.SetActive(true);
            }
        }
        return obj;
    }

    /// <summary>
    /// 播放属于某物体子特效
    /// </summary>
    /// <param name="parent">父物体</param>
    /// <param name="autoActive">播放时是否自动激活</param>
    /// <returns></returns>
    public static GameObject PlayChildEffect(string name, int index, Transform parent, bool autoActive = true)
    {
        GameObject obj = GetEffect(name, index);
        if (obj)
        {
            CommonEffect Values = obj.GetComponent<CommonEffect>();
            // Assigning parent keeps the world pose, which the local values set below then
            // replace.
            obj.transform.parent = parent;
            obj.transform.localPosition = Values.Position;
            obj.transform.localEulerAngles = Values.EulerAngle;
            obj.transform.localScale = Values.Scale;
            if (autoActive)
            {
                obj.SetActive(true);
            }
        }
        return obj;
    }

    /// <summary>
    /// 播放属于某物体子特效
    /// </summary>
    /// <param name="parent">父物体</param>
    /// <param name="localPos">相对父物体的局部位置</param>
    /// <param name="localEuler">相对父物体的局部欧拉角</param>
    /// <param name="autoActive">播放时是否自动激活</param>
    /// <returns></returns>
    public static GameObject PlayChildEffect(string name, int index, Transform parent, Vector3 localPos, Vector3 localEuler, bool autoActive = true)
    {
        GameObject obj = GetEffect(name, index);
        if (obj)
        {
            // Parent is set first so localPos and localEuler are measured in the parent's space.
            obj.transform.parent = parent;
            obj.transform.localPosition = localPos;
            obj.transform.localEulerAngles = localEuler;
            if (autoActive)
            {
                obj.SetActive(true);
            }
        }
        return obj;
    }

    public static void Recycle(GameObject effect)
    {
        effect.SetActive(false);
        // Moving the effect under the manager means it is not destroyed along with its former
        // parent while it waits in the pool.
        effect.transform.parent = instance.transform;
        Pool.Add(effect);
    }

}
