// The small types that PauseController and UIElementMoveRT name (written from their callers).
namespace ZalveTia
{
    /// <summary>
    /// Raised by PauseController with true on pause and false on resume.
    /// </summary>
    public delegate void GamePaused(bool paused);

    /// <summary>
    /// How UIElementMoveRT advances: evenly with time, or easing out towards the end.
    /// </summary>
    public enum TimeSystem
    {
        Time,
        Multiplier
    }
}
