/*
 * Pools instances of one prefab. Get reuses the first spare object or instantiates the prefab,
 * moves it to the busy list and stamps it with this pool through its GameObjectPoolIndividual, so
 * the prefab needs that component. Recycle deactivates the object and moves it back to the spare
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool
{
    private GameObject prefab;

    private List<GameObject> sparePool = new List<GameObject>();
    private List<GameObject> busyPool = new List<GameObject>();

    public GameObjectPool(GameObject prefab)
    {
        this.prefab = prefab;
    }

    public GameObject Get(bool autoActive = true)
    {
        GameObject obj;

        if (sparePool.Count == 0)
        {
            obj = Object.Instantiate(prefab);
        }
        else
        {
            obj = sparePool[0];
        }

        // For a new instance Remove finds nothing, so this one call serves both branches.
        sparePool.Remove(obj);
        busyPool.Add(obj);

        obj.GetComponent<GameObjectPoolIndividual>().ascription = this;     // 记录所属的对象池

        if (autoActive)
            obj.SetActive(true);

        return obj;
    }

    public void Recycle(GameObject obj)
    {
        obj.SetActive(false);

        busyPool.Remove(obj);
        sparePool.Add(obj);
    }
}
