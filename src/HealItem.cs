/*
 * A pickup that heals the player on contact. When a Player-tagged collider enters its trigger, it
 * sends Heal with the amount to that object, plays an optional sound and effect attached to it,
 * and then recycles itself through its RecyclableGameObject.
 */
using UnityEngine;

public class HealItem : MonoBehaviour
{
    private RecyclableGameObject m_RG;

    public float health;

    public string healSoundName;

    public string healEffectName;
    public int healEffectID;

    private void Awake()
    {
        m_RG = GetComponent<RecyclableGameObject>();
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            other.SendMessage("Heal", health);

            // An empty sound or effect name turns that part off.
            if (healSoundName.Length != 0)
                SoundManager.PlayChildSound(healSoundName, other.transform, Vector3.up, 0);

            if (healEffectName.Length != 0)
                EffectManager.PlayChildEffect(healEffectName, healEffectID, other.transform, true);

            m_RG.Recycle();
        }
    }
}
