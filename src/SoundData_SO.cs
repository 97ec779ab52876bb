/*
 * Sound asset with clips chosen by index and four float values, all handed to SoundPrefab.SetData.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New SoundData", menuName = "Data/Sound/CommonSound")]
public class SoundData_SO : ScriptableObject
{
    public AudioClip[] Clips;
    public float CertainLife;
    public float AppearTime;
    public float LastTime;
    public float FadeTime;
}
