/*
 * Trigger that deals Damage to the first fitting Entity it touches, then becomes harmless until it
 * is enabled again. Observers such as ArrowItem hear of each hit. A collider on layer 6 also
 * counts as a hit, even with no Entity, so a projectile stops there.
 */
using UnityEngine;

public class CommonDamageCollider : MonoBehaviour
{
    public delegate void HitObjectEvent(Collider collider);

    public event HitObjectEvent HitObjectObservers;
    public string[] TargetTag;
    public float Damage;
    bool Harmless;

    private void OnEnable()
    {
        // Re-enabling a pooled collider re-arms it for one more hit.
        Harmless = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!Harmless)
        {
            // A matching collider without an Entity, such as the ground under an empty tag list,
            // takes no damage.
            if (IsFitTag(other) && other.TryGetComponent(out Entity entity))
            {
                // An invincible entity is neither damaged nor reported, and the collider stays
                // armed.
                if (entity.invincible)
                    return;

                // A knock-off power of 0 takes the plain stagger path in Entity.TakeDamage.
                entity.TakeDamage(Damage, 0);
                HitObjectObservers?.Invoke(other);
                Harmless = true;
            }
            if (other.gameObject.layer == 6)
            {
                HitObjectObservers?.Invoke(other);
                Harmless = true;
            }
        }
    }

    public bool IsFitTag(Component obj)
    {
        bool result = false;
        // An empty TargetTag list matches every collider.
        if (TargetTag.Length == 0)
        {
            result = true;
        }
        else
            foreach (string tag in TargetTag)
            {
                if (obj.CompareTag(tag))
                {
                    result = true;
                    break;
                }
            }
        return result;
    }
}
