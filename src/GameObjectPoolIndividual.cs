/*
 * Marks an object as belonging to a GameObjectPool. GameObjectPool.Get sets ascription, and
 * Recycle hands the object back to that pool, so Recycle needs a prior Get.
 */
using UnityEngine;

public class GameObjectPoolIndividual : MonoBehaviour
{
    public GameObjectPool ascription;

    private float activeTime;

    protected virtual void OnEnable()
    {
        activeTime = Time.time;
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void Recycle()
    {
        ascription.Recycle(gameObject);
    }
}
