/*
 * Shows an entity's health as an image fill; an enemy bar also floats above its entity, facing
 * away from the camera. Update refreshes the fill only when health or its maximum has changed.
 * oldData packs health, maximum and the time of the last change into x, y and z.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hud_HealthBar : MonoBehaviour
{
    public Entity m_Entity;
    public Image m_Image;

    public bool forEnemy;

    public float hideTime;
    private Vector3 oldData;

    private void Awake()
    {

    }

    private void Start()
    {

    }

    private void Update()
    {
        if (!m_Entity)
        {
            // An enemy destroyed under its bar gives the bar back to the pool.
            if (forEnemy)
                Hud_EnemyHealthBar.Recycle(this);
            return;
        }

        // oldData starts at zero, so without SetOwner the first frame whose health differs from
        // zero triggers a refresh.
        if (oldData.x != m_Entity.health || oldData.y != m_Entity.healthMax)
            UpdateHealthBar();

        if (forEnemy)
        {
            transform.forward = (transform.position - Camera.main.transform.position).normalized;
            transform.position = m_Entity.transform.position + Vector3.up * 3;

            // An enemy bar goes back to the pool when health has not changed for hideTime seconds,
            // or when the enemy is dead or inactive.
            if (oldData.z + hideTime < Time.time ||
                m_Entity.IsDead || !m_Entity.gameObject.activeInHierarchy)
                Hud_EnemyHealthBar.Recycle(this);
        }
    }

    public void SetOwner(Entity entity)
    {
        m_Entity = entity;

        UpdateHealthBar();
    }

    private void UpdateHealthBar()
    {
        oldData.x = m_Entity.health;
        oldData.y = m_Entity.healthMax;
        oldData.z = Time.time;

        // E.g. 30 of 120 health gives a fill of 0.25.
        m_Image.fillAmount = oldData.x / oldData.y;
    }
}
