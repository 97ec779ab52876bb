/*
 * Sound data asset that adds two distance values, defaulting to 5 and 10, to the common sound
 * fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New SoundData", menuName = "Data/Sound/DecaySound")]
public class DecaySoundData_SO : SoundData_SO
{
    /// <summary>
    /// 听到声音的最大距离
    /// </summary>
    public float MinDistance = 5.0f;
    /// <summary>
    /// 听到声音变为无声的距离
    /// </summary>
    public float MaxDistance = 10.0f;
}
