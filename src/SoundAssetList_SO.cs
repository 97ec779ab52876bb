/*
 * Asset of named sound entries that SoundManager.LoadSounds copies into its table, keeping the
 * first duplicate name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New SoundAsset List", menuName = "Data/Manager/SoundAssetList")]
public class SoundAssetList_SO : ScriptableObject
{
    [System.Serializable]
    public struct Sound
    {
        public string Name;
        public SoundData_SO Asset;
    }
    public Sound[] List;
}
