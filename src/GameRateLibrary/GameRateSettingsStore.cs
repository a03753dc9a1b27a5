namespace GameRateLibrary
{
    /// <summary>
    /// Edit with list target platform settings store which will use in plugin
    /// </summary>
    public enum GameRateSettingsStore
    {
        GooglePlay,
        Amazon,
        Samsung,
        SlideMe,
        /// <summary>
        /// The explicit 8 here makes WP8Store 9 and WindowsStore 10.
        /// </summary>
        AppStore= 8,
        WP8Store,
        WindowsStore
    }
}
