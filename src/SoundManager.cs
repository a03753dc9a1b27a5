// The sound effect and music volumes, 0 to 1, kept in PlayerPrefs (written from their callers).
using UnityEngine;

public static class SoundManager
{
    const string VolumeKey = "SoundVolume";

    public static float GetVolume()
    {
        return PlayerPrefs.GetFloat(VolumeKey, 1f);
    }

    public static void SetVolume(float volume)
    {
        PlayerPrefs.SetFloat(VolumeKey, Mathf.Clamp01(volume));
    }
}

public static class MusicManager
{
    const string VolumeKey = "MusicVolume";
    static float? volume;

    public static float GetVolume()
    {
        return volume.HasValue ? volume.Value : PlayerPrefs.GetFloat(VolumeKey, 1f);
    }

    /// <summary>
    /// Without save the volume holds for this run only, as when an ad mutes the music and restores it.
    /// </summary>
    public static void SetVolume(float value, bool save = false)
    {
        volume = Mathf.Clamp01(value);
        if (save)
        {
            PlayerPrefs.SetFloat(VolumeKey, volume.Value);
        }
    }
}
