namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Position of a banner on screen
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Values 0 to 6 are explicit, so changing the order does not alter them.
        /// </summary>
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6
    }
}
