/*
 * Trigger that sends HitDestroyer to any collider tagged FlyingItem, which makes ArrowItem recycle
 * itself. When the names are set, it also plays a sound and an effect at that item's position. A
 * hit arrow is retagged WaitForRecycle, so this trigger ignores it.
 */
using UnityEngine;

public class FlyingItemDestroyer : MonoBehaviour
{
    public string destroySound;
    public string destoryEffect;
    public int destroyEffectID;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("FlyingItem"))
        {
            other.SendMessage("HitDestroyer");
            if (destroySound.Length != 0)
                SoundManager.PlaySound(destroySound, other.transform.position, -1);
            if (destoryEffect.Length != 0)
                EffectManager.PlayWorldEffect(destoryEffect, destroyEffectID, other.transform.position, Vector3.zero, true);
        }
    }
}
