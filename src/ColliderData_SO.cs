/*
 * Asset holding an array of prefabs, made from the Data/Collider menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Collider Asset", menuName = "Data/Collider")]
public class ColliderData_SO : ScriptableObject
{
    public GameObject[] Clips;
}
