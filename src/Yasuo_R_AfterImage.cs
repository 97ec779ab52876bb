/*
 * Moves a pooled image straight toward targetPos at speed, and recycles it once the computed
 * travel time has passed. Start sets Action to None, so activations after Start rely on arrival
 * rather than on Life.
 */
using UnityEngine;

public class Yasuo_R_AfterImage : RecyclableGameObject
{
    public Animator animator;

    public float speed = 50;

    public Vector3 targetPos;

    private float arriveTime;

    private void Start()
    {
        Action = EndingAction.None;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        animator.SetTrigger("Go");

        transform.forward = (targetPos - transform.position).normalized;

        // targetPos must be set before enabling, since facing and arrival are fixed here; e.g. 25
        // units at speed 50 arrive 0.5 s from now.
        arriveTime = Vector3.Distance(targetPos, transform.position) / speed + Time.time;
    }

    private void Update()
    {
        if (Time.time > arriveTime)
        {
            Recycle();
            return;
        }

        transform.position += transform.forward * speed * Time.deltaTime;
    }
}
