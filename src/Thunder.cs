/*
 * Plays one thunder clip on a new AudioSource, adjusted for distance and side relative to the
 * clip's reference values, and destroys its GameObject once playback ends.
 */
using UnityEngine;

public class Thunder: MonoBehaviour {
    AudioSource audioSource;

    public void SetSound(TimeWeatherManager.ThunderSound thunderSound, int dist, int side)
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = thunderSound.Clip;
        // Each distance step past thunderSound.Dist lowers volume and pitch by 0.25; two steps
        // past halves both.
        audioSource.volume = thunderSound.Volume * (1 - 0.25f * (dist - thunderSound.Dist));
        audioSource.pitch = 1.0f - 0.25f * (dist - thunderSound.Dist);
        audioSource.pan = 0.25f * (side - thunderSound.Side);
        audioSource.loop = false;
        audioSource.Play();
    }

    void Update()
    {
        if (audioSource != null && !audioSource.isPlaying)
        {
            Destroy(gameObject);
        }
    }

}
