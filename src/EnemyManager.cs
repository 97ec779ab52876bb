/*
 * Spawns enemies in waves from a static pool and tracks which are active. GameStart resets the
 * wave state and starts a three-second wait, after which LoopGenerate spawns a random batch on
 * each cycle, grows the batch size and shortens the interval up to limits, and enables the arrow
 * launcher on wave 5. GetEnemy and Recycle move objects between Pool and activeEnemies, and
 * GameRestart recycles every active enemy plus tagged projectiles and drops. F1 spawns one enemy
 * by hand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : Singleton<EnemyManager>
{
    public Vector3[] spawnPoints;

    public ArrowLauncher arrowLauncher;

    public GameObject[] Enemies;
    public int Wave;

    //产生敌人
    private Coroutine EnemyGenerator;

    /// <summary>
    /// Exclusive upper bound of the batch size; starts at 7 and grows by one per wave until it
    /// reaches 10.
    /// </summary>
    private int Count = 7;
    /// <summary>
    /// Seconds between waves; it drops by 3 only while above 15, so the waits run 17, 14, 14 and so
    /// on.
    /// </summary>
    private float Interval = 20f;//间隔

    private static List<GameObject> Pool = new List<GameObject>();
    public static List<GameObject> activeEnemies = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F1))
        {
            Generate();
        }
    }

    void Start()
    {
    }


    void GameStart()
    {
        Wave = 0;

        Count = 7;
        Interval = 20f;

        // Held until Waiting hands over to LoopGenerate, so a GameOver within the first three
        // seconds stops the wait.
        EnemyGenerator = StartCoroutine(Waiting());
    }

    void GameOver()
    {
        // EnemyGenerator holds whichever of Waiting or LoopGenerate is running, so this one call
        // ends either.
        StopCoroutine(EnemyGenerator);
        arrowLauncher.enabled = false;
        arrowLauncher.StopAllCoroutines();
    }

    /// <summary>
    /// 重新开始游戏，场上怪物必须全部回收
    /// </summary>
    void GameRestart()
    {
        //回收活动中的怪物
        for (int i = activeEnemies.Count - 1; i >= 0; i--)
        {
            // Counting down keeps the loop correct if each Recycle call removes its entry from
            // activeEnemies.
            activeEnemies[i].GetComponent<EnemyController>().Recycle();
        }
        //敌人发射的武器
        var arrows = GameObject.FindGameObjectsWithTag("FlyingItem");
        foreach (var arrow in arrows)
        {
            if (arrow.activeInHierarchy)
            {
                // SendMessage with default options logs an error when no component has a Recycle
                // method.
                arrow.SendMessage("Recycle");
            }
        }
        //掉落物
        var drops = GameObject.FindGameObjectsWithTag("Item");
        foreach (var drop in drops)
        {
            if (drop.activeInHierarchy)
            {
                drop.SendMessage("Recycle");
            }
        }
        //死掉的怪物身上装的飞行武器
        var _arrows = GameObject.FindGameObjectsWithTag("WaitForRecycle");
        foreach (var _arrow in _arrows)
        {
            if (_arrow.activeInHierarchy)
            {
                _arrow.SendMessage("Recycle");
            }
        }
    }


    /*关于怪物生成状态的控制*/

    IEnumerator Waiting()
    {
        yield return new WaitForSeconds(3f);
        // Replaces the stored handle so GameOver stops the loop instead of this finished wait.
        EnemyGenerator = StartCoroutine(LoopGenerate());
    }

    IEnumerator LoopGenerate()
    {
        while (true)
        {
            // Random.Range is drawn again on every check, so with Count 7 each pass compares i
            // with a fresh value from 4 to 6.
            for (int i = 0; i < Random.Range(4, Count); i++)
            {
                Generate();
            }
            if (Count < 10)
            {
                Count += 1;
            }
            if (Interval > 15f)
            {
                Interval -= 3f;
            }
            // Wave counts finished batches, so the launcher turns on right after the fifth batch.
            Wave += 1;
            if (Wave == 5)
            {
                arrowLauncher.enabled = true;
            }
            yield return new WaitForSeconds(Interval);
        }
    }

    void Generate()
    {
        // One spawn point is picked at random and shifted by up to 5 units on x and z, while y is
        // kept.
        Vector3 point = spawnPoints[Random.Range(0, spawnPoints.Length)];
        point.x += Random.Range(-5f, 5f);
        point.z += Random.Range(-5f, 5f);
        GameObject enemy = GetEnemy();
        enemy.transform.position = point;
        enemy.SetActive(true);
        // Sent after SetActive so the enemy's components receive Respawn while active.
        enemy.SendMessage("Respawn");
    }

    /*概念:从池中加载怪物
    *动作:从池(List<GameObject>)中获取或者更新怪物 ,需要对使用完的Eenmy进行回收
    *性能:避免频繁倒入模型，进而卡顿
    */
    public static GameObject GetEnemy()
    {
        GameObject obj = null;
        if (Pool.Count == 0)
        {
            // Only a new instance picks a random prefab; a pooled enemy keeps the type it already
            // had.
            obj = Instantiate(
                instance.Enemies[Random.Range(0, instance.Enemies.Length)]
            );
        }
        else
        {
            // The oldest recycled enemy is reused first.
            obj = Pool[0];
            Pool.Remove(obj);
        }
        activeEnemies.Add(obj);
        return obj;
    }

    /// <summary>
    /// 回收怪物到对象池
    /// </summary>
    /// <param name="enemy"></param>
    public static void Recycle(GameObject enemy)
    {
        enemy.SetActive(false);
        Pool.Add(enemy);
        // Removing it from activeEnemies keeps GameRestart from recycling it a second time.
        activeEnemies.Remove(enemy);
    }

}
