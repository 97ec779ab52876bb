/*
 * Fires volleys of pooled items at the player from a coroutine that starts each time the launcher
 * is enabled. Each cycle picks a random shoot point and spawns a random number of items scattered
 * around it. It gives them a ballistic velocity aimed at the player, places a beam effect at the
 * player, and waits shootInterval seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArrowLauncher : MonoBehaviour
{
    public float shootInterval = 5;
    public Vector3[] shootPoint;
    public int min;
    public int max;
    Transform t_Player;

    private void Awake()
    {
        t_Player = GameObject.FindGameObjectWithTag("Player").transform;
    }
    private void OnEnable()
    {
        StartCoroutine(Shoot());
    }
    void Update()
    {

    }

    IEnumerator Shoot()
    {
        while (true)
        {
            // The integer Random.Range excludes its maximum, so any index into shootPoint can be
            // drawn.
            Vector3 createPoint = shootPoint[Random.Range(0, shootPoint.Length)];

            Vector3 targetPoint;
            Vector3 flyDirecion = t_Player.position - createPoint;
            // Height is dropped so the aim direction is horizontal; the vertical part comes from
            // the velocity formula.
            flyDirecion.y = 0;
            // One draw of the count in [min, max) for the volley.
            for (int i = 0, count = Random.Range(min, max); i < count; i++)
            {
                targetPoint = createPoint;
                // Each item spawns up to 5 units away from the shoot point on every axis, but it
                // keeps the shared direction, so the volley lands spread out.
                targetPoint.x += Random.Range(-5.0f, 5.0f);
                targetPoint.y += Random.Range(-5.0f, 5.0f);
                targetPoint.z += Random.Range(-5.0f, 5.0f);
                // Moving at half the horizontal distance per second, an item covers that distance
                // in 2 seconds. For example, 20 units at 10 per second takes 2 seconds.
                float speed = flyDirecion.magnitude * 0.5f;
                GameObject newFlyItem = EffectManager.GetEffect("Item", 0);
                newFlyItem.transform.position = targetPoint;
                //in vector projection(straight line motion), velocity is v0, in free fall, velocity is gt;
                newFlyItem.GetComponent<Rigidbody>().velocity = flyDirecion.normalized * speed + Vector3.up * (t_Player.position.y - targetPoint.y - 2 * Physics.gravity.y) * 0.5f;
                newFlyItem.SetActive(true);
            }
            // One beam effect per volley is placed at the player's position and faces the flight
            // direction.
            GameObject magicBeam = EffectManager.GetEffect("Item", 1);
            magicBeam.transform.position = t_Player.position;
            magicBeam.transform.forward = flyDirecion.normalized;
            magicBeam.SetActive(true);
            yield return new WaitForSeconds(shootInterval);
        }
    }
}
