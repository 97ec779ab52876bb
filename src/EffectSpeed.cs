/*
 * On enable, makes the body dynamic and gives it ActiveSpeed at once, turned from local into world
 * space. On disable, it goes back to kinematic.
 */
using UnityEngine;

public class EffectSpeed : MonoBehaviour
{
    private Rigidbody _Rigidbody;
    public Vector3 ActiveSpeed;
    public Vector3 LastSpeed;

    private void Awake()
    {
        _Rigidbody = GetComponent<Rigidbody>();
    }

    private void Start()
    {

    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        _Rigidbody.isKinematic = false;
        _Rigidbody.AddForce(transform.TransformDirection(ActiveSpeed), ForceMode.VelocityChange);
    }

    private void OnDisable()
    {
        _Rigidbody.isKinematic = true;
    }

    private void FixedUpdate()
    {
    }
}
