/*
 * Pooled arrow projectile that turns to face its velocity, sticks into whatever its damage
 * collider reports hitting, and then returns itself to the pool. An arrow that hits nothing is
 * recycled once Life seconds have passed since ActiveTime. A hit arrow is recycled by a delayed
 * Invoke. HitDestroyer is reached through SendMessage and recycles the arrow at once.
 */
using UnityEngine;

public class ArrowItem : MonoBehaviour
{
    public CommonDamageCollider m_DamageCollider;
    public RecyclableGameObject m_RG;
    public Rigidbody m_RigidBody;
    public BoxCollider m_Collider;
    public TrailRenderer m_TrailRenderer;

    private Ray ray;
    private RaycastHit hitInfo;
    private bool hit;
    private void Awake()
    {
        m_DamageCollider.HitObjectObservers += HitObject;
    }

    void Update()
    {
        // The hit flag stops the lifetime check, because after a hit the delayed Invoke owns the
        // recycle.
        if (!hit && Time.time > m_RG.ActiveTime + m_RG.Life)
            Recycle();
    }

    private void FixedUpdate()
    {
        // A zero velocity has no direction, so forward is left unchanged while the arrow is at
        // rest.
        if (m_RigidBody.velocity.sqrMagnitude != 0)
            transform.forward = m_RigidBody.velocity.normalized;
    }

    private void HitObject(Collider other)
    {
        Invoke("Recycle", m_RG.Life);
        m_RigidBody.isKinematic = true;
        m_Collider.enabled = false;
        gameObject.tag = "WaitForRecycle";
        if (other.CompareTag("Player"))
        {
            m_TrailRenderer.enabled = false;
        }

        //for some effect or material trail effect, try adjust arrow item position
        ray.origin = transform.position-transform.forward*3;
        ray.direction = transform.forward;
        if (other.Raycast(ray, out hitInfo, 3))
            transform.position = hitInfo.point;

        if (other.gameObject.layer != 6)//do not adjust scale by scaling parent if parent is a bullet 
            transform.parent = other.transform;

        hit = true;
    }

    void Recycle()
    {
        // Restoring the FlyingItem tag lets FlyingItemDestroyer catch this arrow again on its next
        // flight.
        gameObject.tag = "FlyingItem";
        m_TrailRenderer.enabled = true;
        hit = false;
        m_RigidBody.isKinematic = true;
        m_Collider.enabled = true;
        m_RigidBody.isKinematic = false;
        m_RG.Recycle();
    }

    void HitDestroyer()
    {
        gameObject.tag = "WaitForRecycle";
        Recycle();
    }
}
