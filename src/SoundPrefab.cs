/*
 * Plays one clip from a pooled audio carrier with linear rolloff. SetData picks the clip, the
 * distances and the lifetime. With a SoundData_SO it can also set an appear, hold and fade
 * envelope in TimeData, which Update turns into volume measured from ActiveTime.
 */
using UnityEngine;

public class SoundPrefab : RecyclableGameObject
{
    public AudioSource audioSource;

    private float[] TimeData;
    /// <summary>
    /// The carrier's own min and max distances, kept from its first use for the plain sounds.
    /// </summary>
    private float[] PlainDistance;

    public void SetData(AudioClip clip, float min, float max)
    {
        audioSource.clip = clip;
        audioSource.minDistance = min;
        audioSource.maxDistance = max;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        // This overload leaves TimeData and the volume as they were.
        Life = audioSource.clip.length;
    }

    public void SetData(SoundData_SO data, int index)
    {
        // Random.Range with int arguments excludes the upper bound, so every clip can be picked.
        if (index == -1)
            index = Random.Range(0, data.Clips.Length);

        audioSource.clip = data.Clips[index];

        // The ?? assignment captures the distances only on the first call, before any decay values
        // overwrite them.
        PlainDistance = PlainDistance ?? new float[2] { audioSource.minDistance, audioSource.maxDistance };
        if (data is DecaySoundData_SO)
        {
            audioSource.minDistance = (data as DecaySoundData_SO).MinDistance;
            audioSource.maxDistance = (data as DecaySoundData_SO).MaxDistance;
        }
        else
        {
            audioSource.minDistance = PlainDistance[0];
            audioSource.maxDistance = PlainDistance[1];
        }

        audioSource.rolloffMode = AudioRolloffMode.Linear;

        // A CertainLife of 0 means the lifetime follows the clip length.
        if (data.CertainLife == 0)
            Life = audioSource.clip.length;
        else
            Life = data.CertainLife;

        // A zero in any of the three times turns the envelope off and restores full volume; e.g.
        // AppearTime 0.2, LastTime 0 and FadeTime 1 give no envelope.
        if ((data.AppearTime * data.LastTime * data.FadeTime) == 0)
        {
            TimeData = null;
            audioSource.volume = 1;
        }
        else
            TimeData = new float[3] { data.AppearTime, data.LastTime, data.FadeTime };
    }

    private void Update()
    {
        if (TimeData != null)
        {
            float elapsedTime = Time.time - ActiveTime;

            if (elapsedTime <= TimeData[0])
            {
                audioSource.volume = elapsedTime / TimeData[0];
            }
            else if (elapsedTime <= TimeData[0] + TimeData[1])
            {
                audioSource.volume = 1;
            }
            else if (elapsedTime <= TimeData[0] + TimeData[1] + TimeData[2])
            {
                // E.g. with times 0.5, 1 and 2, at 2.5 s elapsed the volume is 1 - 1 / 2 = 0.5;
                // after all three phases it stays at its last value.
                audioSource.volume = 1 - (elapsedTime - TimeData[0] - TimeData[1]) / TimeData[2];
            }
        }
    }
}
