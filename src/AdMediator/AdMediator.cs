/*
 * Defines the shared vocabulary for ad mediation: placement, interval, refresh, store and view
 * enums, ad kinds as bit flags, and the IAdMediator contract that each ad network adapter
 * implements. An adapter is driven by ad id through Load, Show, Hide and Destroy, and reports back
 * through listeners registered with AddListener. IAdMediatorListener receives events keyed only by
 * ad and view id, while IAdNetworkListener receives the same events plus the IAdMediator that
 * raised them. No behaviour lives here, only types and signatures.
 */
using System;

namespace AdMediator
{
    /// <summary>
    /// Serializable enums are stored by their underlying integer, so inserting or reordering
    /// members changes the meaning of values already saved.
    /// </summary>
    [Serializable]
    public enum AdHorizontalPosition
    {
        Left,
        Center,
        Right,
    }

    [Serializable]
    public enum AdIntervalType
    {
        Counter,
        Timer,
    }

    [Serializable]
    public enum AdRefresh
    {
        Network,
        Mediator,
        Never,
    }

    [Serializable]
    [Flags]
    public enum AdType
    {
        /// <summary>
        /// None is 0, so value.HasFlag(AdType.None) is true for every value; test support with
        /// (value &amp; AdType.Banner) != 0 instead.
        /// </summary>
        None = 0,
        Banner = 1 << 0,
        Interstitial = 1 << 1,
        Rewarded = 1 << 2,
        Native = 1 << 3,
        Video = 1 << 4,
        /// <summary>
        /// All sets all five bits: 1 + 2 + 4 + 8 + 16 = 31.
        /// </summary>
        All = Banner | Interstitial | Rewarded | Native | Video
    }

    [Serializable]
    public enum AdVerticalPosition
    {
        Top,
        Center,
        Bottom,
    }

    [Serializable]
    public enum HouseAdType
    {
        Banner,
        Interstitial,
        Rewarded,
    }

    public interface IAdMediator
    {
        void AddListener(IAdMediatorListener listener);

        void DelListener(IAdMediatorListener listener);

        string Name { get; }
        int Priority { get; }

        void Init();

        bool IsSupportedPlatform();
        bool IsSupportAdType(AdType type);

        void Load(string adId);
        /// <summary>
        /// viewId appears again in OnAdOpening, OnAdBegan, OnAdEnded, OnAdClosed and OnAdRewarded,
        /// which lets a listener tie those events back to one Show call.
        /// </summary>
        bool Show(string adId, string viewId);
        void Hide(string adId);
        void Destroy(string adId);

        bool IsLoaded(string adId);
        void SetVolume(float volume);
        void SetMuted(bool muted);
    }

    public interface IAdMediatorListener
    {
        void OnInitialized();

        void OnAdLoaded(string adId);
        void OnAdClosed(string adId, string viewId);
        void OnAdFailed(string adId, string error);
        void OnAdOpening(string adId, string viewId);
        void OnAdClicked(string adId);
        void OnAdBegan(string adId, string viewId);
        void OnAdEnded(string adId, string viewId);
        void OnAdRewarded(string adId, string viewId, MediatorReward reward);
    }

    /// <summary>
    /// Mirrors IAdMediatorListener with a leading IAdMediator argument, so a single listener can
    /// serve several adapters and tell them apart.
    /// </summary>
    public interface IAdNetworkListener
    {
        void OnInitialized(IAdMediator mediator);

        void OnAdLoaded(IAdMediator mediator, string adId);
        void OnAdClosed(IAdMediator mediator, string adId, string viewId);
        void OnAdFailed(IAdMediator mediator, string adId, string error);
        void OnAdOpening(IAdMediator mediator, string adId, string viewId);
        void OnAdClicked(IAdMediator mediator, string adId);
        void OnAdBegan(IAdMediator mediator, string adId, string viewId);
        void OnAdEnded(IAdMediator mediator, string adId, string viewId);
        void OnAdRewarded(IAdMediator mediator, string adId, string viewId, MediatorReward reward);
    }

    /// <summary>
    /// Platform names as const strings; their values are compiled into each caller, so changing one
    /// needs callers rebuilt.
    /// </summary>
    public static class MediatorPlatform
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        public const string Windows = "Windows";
    }

    [Serializable]
    public enum MediatorStore
    {
        None,
        Amazon,
        GooglePlay,
        AppleStore,
        WindowsStore,
    }

    /// <summary>
    /// These sender-based delegates carry only the ad id, not a view id.
    /// </summary>
    public delegate void OnAdClicked(object sender, string adId);
    public delegate void OnAdClosed(object sender, string adId);
    public delegate void OnAdFailedToLoad(object sender, string adId, string error);
    public delegate void OnAdLoaded(object sender, string adId);
    public delegate void OnAdOpening(object sender, string adId);
    public delegate void OnAdRewarded(object sender, string adId, MediatorReward reward);
    public delegate void OnAdStarted(object sender, string adId);
    /// <summary>
    /// Unlike OnAdClosed and OnAdRewarded above, these carry the view id and no sender.
    /// </summary>
    public delegate void _OnAdClosed(string adId, string viewId);
    public delegate void _OnAdRewarded(string adId, string viewId, MediatorReward reward);

    [Serializable]
    public enum PListElementType
    {
        String,
        Integer,
        Boolean,
        Array,
        Dictionary
    }

    public enum RectTransformPosition
    {
        Top,
        TopLeft,
        TopRight,
        Bottom,
        BottomLeft,
        BottomRight,
        Center,
        CenterLeft,
        CenterRight
    }

    [Serializable]
    public enum ViewMode
    {
        None,
        HouseAdsOnly,
        PublishMode,
        TestMode,
        UnitMode,
        AdMobTestUnits
    }

    [Serializable]
    public enum ViewType
    {
        User,
        Banner,
        IABBanner,
        Leaderboard,
        MediumRectangle,
        SmartBanner,
        Size_160x600,
        Size_300x50,
        Size_300x250,
        Size_300x600,
        Size_320x50,
        Size_640x100,
        Size_728x90,
    }
}
