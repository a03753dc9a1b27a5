// The win animation's sound: an object made for one play, which sounds its clip at the given pitch and volume and then removes itself (written from its callers).
using UnityEngine;

public class WinSound : MonoBehaviour
{
    public AudioSource audioSource;

    public void PlaySound(float pitch, float volume)
    {
        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();
        float length = 0f;
        if (audioSource != null)
        {
            audioSource.pitch = pitch;
            audioSource.volume = volume;
            audioSource.Play();
            if (audioSource.clip != null)
                length = audioSource.clip.length / Mathf.Max(pitch, 0.01f);
        }
        Destroy(gameObject, length);
    }
}
