/*
 * Effect asset whose Clips prefabs GetEffect instantiates by index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Effect Asset", menuName = "Data/Effect")]
public class EffectData_SO : ScriptableObject
{
    public GameObject[] Clips;
}
