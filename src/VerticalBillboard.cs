/*
 * Each frame turns the object to face the main camera around the vertical axis only.
 */
using UnityEngine;

public class VerticalBillboard : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        Vector3 dirToPlayer = Camera.main.transform.position - transform.position;
        // Zeroing y keeps the object upright whatever the camera's height.
        dirToPlayer.y = 0;
        transform.forward = dirToPlayer;
    }
}
