// The game's sound effect player and its sound ids: plays a clip by index, by name or as given, at the sound volume (written from its callers).
using UnityEngine;

// The ids that the game parts name for their sounds; each value is an index into SoundPlayer's clips.
public enum SfxID
{
    BUTTON_CLICK = 0
}

public enum GameSound
{
    Click = 0,
    ButtonClick = 0
}

public enum SoundID
{
    MenuButton = 0
}

public enum GameSounds
{
    SoundExitGame = 0
}

public static class Sound
{
    public enum EffectSoundIndex
    {
        Button = 0
    }
}

/// <summary>
/// Created on first use and kept across scenes. Its clips are blank placeholders: no audio ships here.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    public enum SOUND
    {
        BUTTON_CLICK = 0
    }

    /// <summary>
    /// Clip names by index: 0 is the button click of menus and home buttons, 3 the level won, 4 a new puzzle.
    /// </summary>
    static readonly string[] Names = { "menu", "accept", "failed", "fanfar", "create", "reward", "place", "loop", "unselect", "letter" };

    static SoundPlayer instance;
    AudioClip[] clips;
    AudioSource source;

    static SoundPlayer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("SoundPlayer", typeof(AudioSource), typeof(SoundPlayer)).GetComponent<SoundPlayer>();
            }
            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        source = GetComponent<AudioSource>();
        clips = new AudioClip[Names.Length];
        for (int i = 0; i < Names.Length; i++)
        {
            clips[i] = AudioClip.Create(Names[i], 4410, 1, 44100, false);
        }
    }

    public static void PlaySound(AudioClip clip, float volume = 1f)
    {
        if (clip != null)
        {
            var player = Instance;
            player.source.volume = volume * SoundManager.GetVolume();
            player.source.PlayOneShot(clip);
        }
    }

    public static void PlaySound(int index, float volume = 1f)
    {
        var player = Instance;
        if (index >= 0 && index < player.clips.Length)
        {
            PlaySound(player.clips[index], volume);
        }
    }

    /// <summary>
    /// An unknown name plays nothing.
    /// </summary>
    public static void PlaySound(string name, float volume = 1f)
    {
        PlaySound(System.Array.IndexOf(Names, name), volume);
    }

    public static void PlaySound(SOUND id, float volume = 1f)
    {
        PlaySound((int)id, volume);
    }

    public static void PlaySound(SfxID id, float volume = 1f)
    {
        PlaySound((int)id, volume);
    }

    public static void PlaySound(GameSound id, float volume = 1f)
    {
        PlaySound((int)id, volume);
    }

    public static void PlaySound(SoundID id, float volume = 1f)
    {
        PlaySound((int)id, volume);
    }

    public static void PlaySound(GameSounds id, float volume = 1f)
    {
        PlaySound((int)id, volume);
    }

    public static void PlaySound(Sound.EffectSoundIndex id, float volume = 1f)
    {
        PlaySound((int)id, volume);
    }
}
