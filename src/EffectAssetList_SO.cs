/*
 * Asset of named effect entries that EffectManager reads at Awake into a table keyed by Name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Effect Asset List", menuName = "Data/Manager/EffectAssetList")]
public class EffectAssetList_SO : ScriptableObject
{
    [System.Serializable]
    public struct Effect
    {
        public string Name;
        public EffectData_SO Asset;
    }
    public Effect[] List;
}
