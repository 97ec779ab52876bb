/*
 * Keeps a static table of named sound assets and a static pool of sound carrier objects made from
 * soundPrefab. Awake fills the table from Tasks, and for a duplicate name the first entry wins.
 * PlaySound and PlayChildSound take a carrier from the pool or instantiate one, give it the asset
 * and index through SoundPrefab.SetData, place it and activate it. Recycle deactivates a carrier,
 * parents it to the manager and puts it back in the pool. GetSound only returns a clip and spawns
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    /// <summary>
    /// 声音：音效、BGM
    /// </summary>
    public SoundAssetList_SO Tasks;

    public GameObject soundPrefab;
    /// <summary>
    /// Static, so the entries stay after this instance is destroyed, and a later Awake adds only
    /// names not yet present.
    /// </summary>
    private static Dictionary<string, SoundData_SO> LoadedSoundList = new Dictionary<string, SoundData_SO>();

    private static List<GameObject> SpareSoundObjects = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();
        LoadSounds();
    }


    /// <summary>
    /// 获取一个可用的音效存放载体
    /// </summary>
    /// <returns></returns>
    private static GameObject GetSpareSound()
    {
        GameObject obj = null;
        if (SpareSoundObjects.Count == 0)
        {
            // Needs the singleton instance and a soundPrefab carrying a SoundPrefab component.
            obj = Instantiate(instance.soundPrefab);
        }
        else
        {
            obj = SpareSoundObjects[0];
            SpareSoundObjects.Remove(obj);
        }
        return obj;
    }


    /// <summary>
    /// 回收音效载体
    /// </summary>
    /// <param name="sound"></param>
    public static void Recycle(GameObject sound)
    {
        sound.SetActive(false);
        sound.transform.parent = instance.transform;
        SpareSoundObjects.Add(sound);
    }



    /// <summary>
    /// 获取某音效
    /// </summary>
    /// <param name="name">音效名字</param>
    /// <param name="index">播放的是第几个音效[-1]为随机</param>
    public static AudioClip GetSound(string name, int index = 0)
    {
        SoundData_SO target;
        LoadedSoundList.TryGetValue(name, out target);
        // An unknown name logs an error and returns null instead of a clip.
        if (target == null)
        {
            Debug.LogError("尝试获取的音效:" + name + " 还未被加载");
            return null;
        }

        if (index == -1)
        {
            // Integer Random.Range excludes its maximum, so 4 clips give an index from 0 to 3.
            index = Random.Range(0, target.Clips.Length);
        }

        return target.Clips[index];
    }

    /// <summary>
    /// 播放某音效
    /// </summary>
    /// <param name="name">音效名字</param>
    /// <param name="worldPos">音效世界坐标</param>
    /// <param name="index">播放的是第几个音效[-1]为随机</param>
    public static void PlaySound(string name, Vector3 worldPos, int index = 0)
    {
        SoundData_SO target;
        LoadedSoundList.TryGetValue(name, out target);
        if (target != null)
        {
            GameObject obj = GetSpareSound();
            // index, including -1, is passed to SetData as given, without being resolved here.
            obj.GetComponent<SoundPrefab>().SetData(target, index);
            obj.name = name;
            obj.transform.position = worldPos;
            obj.SetActive(true);
        }
        else
        {
            Debug.LogError("尝试播放的音效:" + name + " 还未被加载");
        }
    }

    /// <summary>
    /// 播放某音效
    /// </summary>
    /// <param name="name">音效名字</param>
    /// <param name="localPos">音效父物体的坐标</param>
    /// <param name="index">播放的是第几个音效[-1]为随机</param>
    public static void PlayChildSound(string name, Transform parent, Vector3 localPos, int index = 0)
    {
        SoundData_SO target;
        LoadedSoundList.TryGetValue(name, out target);
        if (target != null)
        {
            GameObject obj = GetSpareSound();
            obj.GetComponent<SoundPrefab>().SetData(target, index);
            obj.name = name;
            // Parent is set before localPosition so the offset is measured in the parent's space.
            obj.transform.parent = parent;
            obj.transform.localPosition = localPos;
            obj.SetActive(true);
        }
        else
        {
            Debug.LogError("尝试播放的音效:" + name + " 还未被加载");
        }
    }

    /// <summary>
    /// 读取所有的音效资产建立索引表
    /// </summary>
    private void LoadSounds()
    {
        // Tasks and its List must be assigned before Awake calls this.
        foreach (var element in Tasks.List)
        {
            if (!LoadedSoundList.ContainsKey(element.Name))
            {
                LoadedSoundList.Add(element.Name, element.Asset);
            }
        }
    }
}
