/*
 * Asset that maps names to collider data assets, one Name and Asset pair per entry in List.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Collider Asset List", menuName = "Data/Manager/ColliderAssetList")]
public class ColliderAssetList_SO : ScriptableObject
{
    [System.Serializable]
    public struct Collider
    {
        public string Name;
        public ColliderData_SO Asset;
    }
    public Collider[] List;
}
