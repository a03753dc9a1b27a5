/*
 * Adapts the Google Mobile Ads plugin to the IAdMediator interface. Init reads MediatorSettings,
 * initializes MobileAds, hooks the shared rewarded-video events and turns each usable content
 * entry into a ContentState kept in contentList. Load, Show, Hide, IsLoaded and Destroy look
 * entries up by string id, lazily create the SDK object for the entry's AdType and send it
 * requests built by CreateRequest. SDK callbacks arrive with that object as sender and are matched
 * back to their entry by reference. Each callback updates the entry's State and is forwarded to
 * every registered IAdMediatorListener with the entry's adId and the viewId last given to Show.
 * Init must run before any id-based call, because until then contentList is empty and those calls
 * find nothing.
 */
using System;
using System.Collections.Generic;

using GoogleMobileAds.Api;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace AdMediator
{
    /// <summary>
    /// Unity component that owns every Google ad object it creates; one instance holds all
    /// configured placements in contentList.
    /// </summary>
    public class GoogleAdMediator : MonoBehaviour, IAdMediator
    {
        /// <summary>
        /// Lifecycle of one placement as recorded by the SDK callbacks. LoadAd only starts a
        /// request from None, Failed or Closed, so Load, Loaded, Opening, Clicked and Rewarded
        /// block reloading until a callback or Destroy moves the entry on.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Set at registration and by Destroy, when no SDK object exists for the entry.
            /// </summary>
            None,
            /// <summary>
            /// Set by LoadAd just before the request is sent; it stays until the loaded or failed
            /// callback arrives.
            /// </summary>
            Load,
            Loaded,
            /// <summary>
            /// Set by every OnAdFailedToLoad handler; reloading is allowed again from here.
            /// </summary>
            Failed,
            /// <summary>
            /// Set by every close handler; for interstitials the object is also destroyed, so the
            /// next load builds a new one.
            /// </summary>
            Closed,
            Opening,
            /// <summary>
            /// Set by the leaving-application handlers, which report the event to listeners as a
            /// click.
            /// </summary>
            Clicked,
            /// <summary>
            /// Reached only through RewardAd_OnAdRewarded.
            /// </summary>
            Rewarded
        }

        /// <summary>
        /// Per-placement record pairing a settings entry with the SDK object created for it. AdView
        /// is typed object and is cast according to Type, so Type and the concrete class of AdView
        /// must always agree.
        /// </summary>
        public class ContentState
        {
            /// <summary>
            /// Key used by every public id-based method and echoed to listeners.
            /// </summary>
            public string adId;
            /// <summary>
            /// Resolved by GetUnitId at registration; RegisterAdContents stores no entry whose unit
            /// id is empty.
            /// </summary>
            public string UnitId;
            public AdType Type;
            /// <summary>
            /// Null until LoadAd creates it; FindContent compares SDK senders against it by
            /// reference. Every loaded rewarded entry holds the same RewardBasedVideoAd.Instance,
            /// and FindContent resolves that object to the earliest such entry in contentList.
            /// </summary>
            public object AdView;
            public AdSize Size;
            public AdPosition Position;
            public State State;
            public int IntervalValue;
            /// <summary>
            /// Banner visibility requested through Show and Hide; BannerView_OnAdLoaded applies it
            /// when a load completes. Starts from BannerVisibile.
            /// </summary>
            public bool Visible;
            /// <summary>
            /// Mirrors the last Show or Hide actually issued on the banner view.
            /// </summary>
            public bool Visibility;
            public bool AutoLoadNextAd;
            /// <summary>
            /// Caller's view id, captured by Show just before showing and passed to the opening,
            /// began, closed and rewarded listener calls; null until Show first reaches that point.
            /// </summary>
            public string viewId;

            /// <summary>
            /// Forwards the request to the SDK object chosen by Type; nothing happens while AdView
            /// is null, so the caller must create the object first. Only the rewarded call passes
            /// UnitId, because the rewarded object is the shared singleton and is never constructed
            /// with a unit id here.
            /// </summary>
            public void LoadAd(AdRequest request)
            {
                if (AdView != null)
                {
                    switch (Type)
                    {
                        case AdType.Banner:
                            ((BannerView)AdView).LoadAd(request);
                            break;
                        case AdType.Interstitial:
                            ((InterstitialAd)AdView).LoadAd(request);
                            break;
                        case AdType.Rewarded:
                            ((RewardBasedVideoAd)AdView).LoadAd(request, UnitId);
                            break;
                        case AdType.Native:
                            ((NativeExpressAdView)AdView).LoadAd(request);
                            break;
                        default:
                            break;
                    }
                }
            }
            /// <summary>
            /// Only interstitial and rewarded ads ask the SDK. Banner and native entries report
            /// true as soon as a view object exists, even while a request is still pending. Every
            /// type reports false when there is no view.
            /// </summary>
            public bool IsLoaded()
            {
                if (AdView != null)
                {
                    switch (Type)
                    {
                        case AdType.Banner:
                            return true; // always true
                        case AdType.Interstitial:
                            return ((InterstitialAd)AdView).IsLoaded();
                        case AdType.Rewarded:
                            return ((RewardBasedVideoAd)AdView).IsLoaded();
                        case AdType.Native:
                            return true; // always true
                        default:
                            break;
                    }
                }
                return false;
            }
        };

        /// <summary>
        /// Lower and upper bounds that SetVolume clamps its volume to; both are inspector values in
        /// the range 0 to 1.
        /// </summary>
        [Header("INCLUDED")]
        [Space]
        [Range(0, 1)]
        public float SoundMinLevel;

        /// <summary>
        /// Exposed through Priority and appended to Name.
        /// </summary>
        public int priority;

        [Range(0, 1)]
        public float SoundMaxLevel = 1.0f;

        /// <summary>
        /// Filled once by RegisterAdContents during Init. Lookups are linear and return the first
        /// match, so duplicate ids, or two entries sharing one AdView, resolve to the earlier
        /// entry.
        /// </summary>
        private List<ContentState> contentList = new List<ContentState>();
        /// <summary>
        /// Initial Visible value for every registered entry; because it starts true, a banner is
        /// shown as soon as it loads unless Hide ran first.
        /// </summary>
        private bool BannerVisibile = true;
        /// <summary>
        /// Guards the rewarded singleton's subscriptions so that registering and removing each take
        /// effect once.
        /// </summary>
        private bool eventsRegistered;

#region INTERFACE PROPERTYS ---------------------------------------
        #region PROPERTY: Name
        /// <summary>
        /// Assigned in Init from the selector; it stays null until Init runs.
        /// </summary>
        public MediatorSettings Settings { get; private set; }

        /// <summary>
        /// For example, priority 3 gives "GoogleAdMediator 3"; GetType returns the runtime type, so
        /// a subclass would show its own name.
        /// </summary>
        public string Name { get { return GetType().Name + " " + Priority.ToString(); } }
        #endregion

        #region PROPERTY: Priority
        public int Priority { get { return priority; } }
        #endregion
#endregion

#region INTERFACE METHODS -----------------------------------------
        #region METHOD: IsSupportAdType
        /// <summary>
        /// A type passes when masking it with Banner, Interstitial or Rewarded leaves it unchanged,
        /// that is, when all its set bits lie inside one of those three values.
        /// </summary>
        public bool IsSupportAdType(AdType type)
        {
            if ((type & AdType.Banner) == type)
            {
                return true;
            }
            if ((type & AdType.Interstitial) == type)
            {
                return true;
            }
            if ((type & AdType.Rewarded) == type)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region METHOD: GetBannerSize
        /// <summary>
        /// Static helper that converts a ViewType to the width and height of the matching AdSize
        /// constant; SmartBanner and any unlisted value fall through to a default-constructed
        /// BannerSize.
        /// </summary>
        public static BannerSize GetBannerSize(ViewType type)
        {
            switch (type) {
                case ViewType.Banner:
                    return new BannerSize(AdSize.Banner.Width, AdSize.Banner.Height);
                case ViewType.IABBanner:
                    return new BannerSize(AdSize.IABBanner.Width, AdSize.IABBanner.Height);
                case ViewType.Leaderboard:
                    return new BannerSize(AdSize.Leaderboard.Width, AdSize.Leaderboard.Height);
                case ViewType.MediumRectangle:
                    return new BannerSize(AdSize.MediumRectangle.Width, AdSize.MediumRectangle.Height);
                case ViewType.SmartBanner:
                    return new BannerSize();
            }
            return new BannerSize();
        }
        #endregion

        #region METHOD: Init
        /// <summary>
        /// Order matters here. Settings must be assigned before the id check and before
        /// RegisterAdContents reads it, and MobileAds.Initialize runs before the rewarded singleton
        /// is touched or any entry exists. A missing application id throws before the SDK is
        /// initialized, which leaves contentList empty.
        /// </summary>
        public void Init()
        {
            Settings = MediatorSelector.Selector.Settings;

            Debug.Log("GoogleAdMediator.Init() - with settings: " + Settings.name);

            Debug.Log("GoogleAdMediator.Init() - MobileAds.Initialize(" + Settings.ApplicationId + ")");

            if (string.IsNullOrEmpty(Settings.ApplicationId))
            {
                throw new Exception("GoogleAdMediator.Init() - failed because AdMob application id is not set.");
            }

            MobileAds.Initialize(Settings.ApplicationId);

            // The rewarded object is one shared instance, so its handlers are attached once here
            // instead of once per entry in LoadAd.
            RegisterRewardVideoAdsEvents();

            RegisterAdContents();
        }
        #endregion

        #region METHOD: SetVolume
        /// <summary>
        /// Example: with SoundMinLevel 0.2 and SoundMaxLevel 1, a request of 0.05 sets 0.2 and a
        /// request of 1.4 sets 1.
        /// </summary>
        void IAdMediator.SetVolume(float volume)
        {
            MobileAds.SetApplicationVolume(Mathf.Clamp(volume, SoundMinLevel, SoundMaxLevel));
        }
        #endregion

        #region METHOD: SetMuted
        /// <summary>
        /// Passed straight through; muting is not affected by the volume bounds.
        /// </summary>
        void IAdMediator.SetMuted(bool muted)
        {
            MobileAds.SetApplicationMuted(muted);
        }
        #endregion

        #region METHOD: IsSupportedPlatform
        bool IAdMediator.IsSupportedPlatform()
        {
            return true;
        }
        #endregion
#endregion

#region PRIVATE METHODS -------------------------------------------
        /// <summary>
        /// Maps an SDK sender back to its entry by reference equality on AdView. A null sender, or
        /// an object whose entry has had AdView cleared by Destroy or an interstitial close,
        /// matches nothing, so every handler drops such callbacks.
        /// </summary>
        private ContentState FindContent(object ad)
        {
            if (ad != null)
            {
                foreach (ContentState content in contentList)
                {
                    if (content.AdView == ad)
                    {
                        return content;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null id returns null at once, which makes Hide() and Show() with their default
        /// arguments do nothing.
        /// </summary>
        private ContentState FindContentWithId(string adId)
        {
            if (adId != null)
            {
                foreach (ContentState content in contentList)
                {
                    if (content.adId == adId)
                    {
                        return content;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unity calls this when the component is destroyed; detaching from the shared rewarded
        /// instance stops it from invoking handlers on the destroyed mediator.
        /// </summary>
        private void OnDestroy()
        {
            RemoveRewardedVideoAdsEvents();
        }

        /// <summary>
        /// Clears the flag and then removes the same seven handlers that
        /// RegisterRewardVideoAdsEvents added; when nothing is registered, the call does nothing.
        /// </summary>
        private void RemoveRewardedVideoAdsEvents()
        {
            if (eventsRegistered)
            {
                eventsRegistered = false;
                
                RewardBasedVideoAd.Instance.OnAdFailedToLoad -= RewardAd_OnAdFailedToLoad;
                RewardBasedVideoAd.Instance.OnAdLeavingApplication -= RewardAd_OnAdLeavingApplication;
                RewardBasedVideoAd.Instance.OnAdLoaded -= RewardAd_OnAdLoaded;
                RewardBasedVideoAd.Instance.OnAdOpening -= RewardAd_OnAdOpening;
                RewardBasedVideoAd.Instance.OnAdRewarded -= RewardAd_OnAdRewarded;
                RewardBasedVideoAd.Instance.OnAdStarted -= RewardAd_OnAdStarted;
                RewardBasedVideoAd.Instance.OnAdClosed -= RewardAd_OnAdClosed;
            }
        }

        /// <summary>
        /// Attaches seven handlers to the shared instance; the flag makes repeated calls no-ops, so
        /// each event reaches each handler once.
        /// </summary>
        private void RegisterRewardVideoAdsEvents()
        {
            if (!eventsRegistered)
            {
                eventsRegistered = true;

                RewardBasedVideoAd.Instance.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(RewardAd_OnAdFailedToLoad);
                RewardBasedVideoAd.Instance.OnAdLeavingApplication += new EventHandler<EventArgs>(RewardAd_OnAdLeavingApplication);
                RewardBasedVideoAd.Instance.OnAdLoaded += new EventHandler<EventArgs>(RewardAd_OnAdLoaded);
                RewardBasedVideoAd.Instance.OnAdOpening += new EventHandler<EventArgs>(RewardAd_OnAdOpening);
                RewardBasedVideoAd.Instance.OnAdRewarded += new EventHandler<Reward>(RewardAd_OnAdRewarded);
                RewardBasedVideoAd.Instance.OnAdStarted += new EventHandler<EventArgs>(RewardAd_OnAdStarted);
                RewardBasedVideoAd.Instance.OnAdClosed += new EventHandler<EventArgs>(RewardAd_OnAdClosed);
            }
        }

        /// <summary>
        /// Named view types map to the SDK constants. Any other ViewType builds a custom AdSize
        /// from the content's width and height; for example, 320 and 100 give a 320x100 size.
        /// </summary>
        private AdSize ContentAdSize(AdContent content)
        {
            switch (content.ViewType)
            {
                case ViewType.Banner:
                    return AdSize.Banner;
                case ViewType.IABBanner:
                    return AdSize.IABBanner;
                case ViewType.Leaderboard:
                    return AdSize.Leaderboard;
                case ViewType.MediumRectangle:
                    return AdSize.MediumRectangle;
                case ViewType.SmartBanner:
                    return AdSize.SmartBanner;
            }
            return new AdSize(content.AdSizeWidth, content.AdSizeHeight);
        }

        /// <summary>
        /// Chooses the unit id from Settings.ViewMode: PublishMode and TestMode take UnitId,
        /// UnitMode takes TestUnitId, and AdMobTestUnits picks a fixed id per AdType. An unlisted
        /// mode or type leaves the empty string, which RegisterAdContents treats as a reason to
        /// skip the entry.
        /// </summary>
        private string GetUnitId(AdContent content)
        {
            string unitId = string.Empty;

            switch (Settings.ViewMode)
            {
                case ViewMode.PublishMode:
                    unitId = content.UnitId;
                    break;

                case ViewMode.TestMode:
                    unitId = content.UnitId;
                    break;

                case ViewMode.UnitMode:
                    unitId = content.TestUnitId;
                    break;

                // These fixed ids depend only on the ad type, so every entry of one type shares
                // the same unit in this mode.
                case ViewMode.AdMobTestUnits:
                    switch (content.Type)
                    {
                        case AdType.Banner:
                            unitId = "ca-app-pub-3940256099942544/6300978111";
                            break;
                        case AdType.Interstitial:
                            unitId = "ca-app-pub-3940256099942544/1033173712";
                            break;
                        case AdType.Rewarded:
                            unitId = "ca-app-pub-3940256099942544/5224354917";
                            break;
                        case AdType.Native:
                            unitId = "ca-app-pub-3940256099942544/2247696110";
                            break;
                    }
                    break;
            }
            return unitId;
        }

        /// <summary>
        /// Stores an entry only when it is enabled, its type has not been removed through
        /// Mediator.IsAdTypeRemoved, and a non-empty unit id resolves. Entries start in State.None
        /// with no view, so nothing is requested until Load or Show is called.
        /// </summary>
        private void RegisterAdContents()
        {
            if (Settings != null)
            {
                foreach (AdContent content in Settings.Contents)
                {
                    if (content.Enabled && !Mediator.IsAdTypeRemoved(content.Type))
                    {
                        string unitId = GetUnitId(content);
                        if (!string.IsNullOrEmpty(unitId))
                        {
                            contentList.Add(new ContentState()
                            {
                                adId = content.Id,
                                UnitId = unitId,
                                Type = content.Type,
                                Size = ContentAdSize(content),
                                Position = content.Position,
                                AutoLoadNextAd = content.AutoLoadNextAd,
                                State = State.None,
                                Visible = BannerVisibile
                            });
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("AdMediator settings not set in GoogleAdMediator object.");
            }
        }

        #region Google ViewsEvent
        #region Hide
        /// <summary>
        /// Only banners react. Visible is cleared whether or not a view exists, so a banner that
        /// finishes loading later stays hidden; the view itself is hidden only if it already
        /// exists. Hiding a banner that is already hidden does nothing.
        /// </summary>
        public void Hide(string adId = null)
        {
            ContentState content = FindContentWithId(adId);
            if (content != null)
            {
                if (content.Type == AdType.Banner)
                {
                    if (content.Visible)
                    {
                        content.Visible = false;

                        if (content.AdView != null)
                        {
                            ((BannerView)content.AdView).Hide();
                            content.Visibility = false;
                        }
                    }
                }
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// Public wrapper; whether a request is actually sent depends on the entry's State, as
        /// LoadAd decides.
        /// </summary>
        public void Load(string adId)
        {
            LoadAd(adId);
        }
        #endregion

        #region Show
        /// <summary>
        /// Records viewId on the entry just before showing, so the later opening, closed and
        /// rewarded callbacks can report it. Interstitial and rewarded ads are shown only when the
        /// SDK reports them as loaded; otherwise the call does nothing.
        /// </summary>
        public bool Show(string adId = null, string viewId = null)
        {
            ContentState content = FindContentWithId(adId);
            if (content != null)
            {
                switch (content.Type)
                {
                    case AdType.Banner:
                        // Example: entries start with Visible set to true, so the first Show on a
                        // banner takes the else branch and loads it, and BannerView_OnAdLoaded
                        // then shows it. After a Hide, Show sets Visible again and shows the
                        // existing view without sending a new request.
                        if (!content.Visible)
                        {
                            content.Visible = true;
                            if (content.AdView is BannerView)
                            {
                                content.viewId = viewId;
                                content.Visibility = true;
                                ((BannerView)content.AdView).Show();
                            }
                        }
                        else
                        {
                            LoadAd(adId);
                        }
                        break;

                    case AdType.Interstitial:
                        if (content.AdView is InterstitialAd)
                        {
                            InterstitialAd ad = (content.AdView as InterstitialAd);
                            if (ad != null && ad.IsLoaded())
                            {
                                content.viewId = viewId;
                                ad.Show();
                            }
                        }
                        break;

                    case AdType.Rewarded:
                        if (content.AdView is RewardBasedVideoAd)
                        {
                            RewardBasedVideoAd ad = (content.AdView as RewardBasedVideoAd);
                            if (ad != null && ad.IsLoaded())
                            {
                                content.viewId = viewId;
                                ad.Show();
                            }
                        }
                        break;

                    // Native views are shown without a loaded check, as long as the object exists.
                    case AdType.Native:
                        if (content.AdView is NativeExpressAdView)
                        {
                            NativeExpressAdView ad = (content.AdView as NativeExpressAdView);
                            if (ad != null)
                            {
                                content.viewId = viewId;
                                ad.Show();
                            }
                        }
                        break;
                }
            }
            return false;
        }
        #endregion

        #region IsLoaded
        /// <summary>
        /// Unknown or null ids report false; otherwise the result follows ContentState.IsLoaded,
        /// which treats banner and native entries differently.
        /// </summary>
        public bool IsLoaded(string adId)
        {
            ContentState content = FindContentWithId(adId);
            if (content != null)
            {
                return content.IsLoaded();
            }
            return false;
        }
        #endregion

        #region Destroy
        /// <summary>
        /// Resets the entry to None with no view, so the next LoadAd builds a fresh object; an
        /// entry that has no view is left untouched. The rewarded case only drops the reference to
        /// the shared RewardBasedVideoAd.Instance, which keeps the handlers attached in Init.
        /// </summary>
        public void Destroy(string adId)
        {
            ContentState content = FindContentWithId(adId);
            if (content != null)
            {
                if (content.AdView != null)
                {
                    switch (content.Type)
                    {
                        case AdType.Banner:
                            ((BannerView)content.AdView).Destroy();
                            break;
                        case AdType.Interstitial:
                            ((InterstitialAd)content.AdView).Destroy();
                            break;
                        case AdType.Rewarded:
                            break;
                        case AdType.Native:
                            ((NativeExpressAdView)content.AdView).Destroy();
                            break;
                    }
                    content.AdView = null;
                    content.State = State.None;
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Builds a fresh request for each load. Only TestMode registers test devices, adding the
        /// "SIMULATOR" id and every id in Settings.TestDevices; the other modes send a plain
        /// request.
        /// </summary>
        private AdRequest CreateRequest()
        {
            AdRequest.Builder builder = new AdRequest.Builder();
            if (Settings.ViewMode == ViewMode.TestMode)
            {
                builder.AddTestDevice("SIMULATOR");
                foreach (string s in Settings.TestDevices)
                {
                    builder.AddTestDevice(s);
                }
            }
            return builder.Build();
        }

        /// <summary>
        /// Sends a request only from None, Failed or Closed; while a request is pending, or an ad
        /// is loaded or showing, repeated calls are ignored. The SDK object is created, and its
        /// handlers attached, on the first call, then reused for later requests until Destroy or an
        /// interstitial close clears it. State is set to Load before the request, so a callback
        /// that fires afterwards overwrites it.
        /// </summary>
        private void LoadAd(string adId)
        {
            ContentState content = FindContentWithId(adId);
            if (content != null)
            {
                if (content.State == State.None || content.State == State.Failed || content.State == State.Closed)
                {
                    switch (content.Type)
                    {
                        case AdType.Banner:
                            if (content.AdView == null)
                            {
                                BannerView ad = new BannerView(content.UnitId, content.Size, content.Position);
                                ad.OnAdClosed += new EventHandler<EventArgs>(BannerView_OnAdClosed);
                                ad.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(BannerView_OnAdFailedToLoad);
                                ad.OnAdLeavingApplication += new EventHandler<EventArgs>(BannerView_OnAdLeavingApplication);
                                ad.OnAdLoaded += new EventHandler<EventArgs>(BannerView_OnAdLoaded);
                                ad.OnAdOpening += new EventHandler<EventArgs>(BannerView_OnAdOpening);

                                // The new banner is hidden straight away and Visibility is
                                // cleared; BannerView_OnAdLoaded shows it later if Visible is
                                // still set.
                                content.AdView = ad;
                                ad.Hide();
                                content.Visibility = false;
                            }
                            content.State = State.Load;
                            content.LoadAd(CreateRequest());
                            break;
                        case AdType.Interstitial:
                            if (content.AdView == null)
                            {
                                InterstitialAd ad = new InterstitialAd(content.UnitId);
                                ad.OnAdClosed += new EventHandler<EventArgs>(InterstitialAd_OnAdClosed);
                                ad.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(InterstitialAd_OnAdFailedToLoad);
                                ad.OnAdLeavingApplication += new EventHandler<EventArgs>(InterstitialAd_OnAdLeavingApplication);
                                ad.OnAdLoaded += new EventHandler<EventArgs>(InterstitialAd_OnAdLoaded);
                                ad.OnAdOpening += new EventHandler<EventArgs>(InterstitialAd_OnAdOpening);

                                content.AdView = ad;
                            }
                            content.State = State.Load;
                            content.LoadAd(CreateRequest());
                            break;
                        case AdType.Rewarded:
                            if (content.AdView == null)
                            {
                                // No handlers are attached here, because the shared instance's
                                // handlers were attached once in Init.
                                content.AdView = RewardBasedVideoAd.Instance;
                            }
                            content.State = State.Load;
                            content.LoadAd(CreateRequest());
                            break;
                        case AdType.Native:
                            if (content.AdView == null)
                            {
                                NativeExpressAdView ad = new NativeExpressAdView(content.UnitId, content.Size, content.Position);
                                ad.OnAdClosed += new EventHandler<EventArgs>(NativeAd_OnAdClosed);
                                ad.OnAdFailedToLoad += new EventHandler<AdFailedToLoadEventArgs>(NativeAd_OnAdFailedToLoad);
                                ad.OnAdLeavingApplication += new EventHandler<EventArgs>(NativeAd_OnAdLeavingApplication);
                                ad.OnAdLoaded += new EventHandler<EventArgs>(NativeAd_OnAdLoaded);
                                ad.OnAdOpening += new EventHandler<EventArgs>(NativeAd_OnAdOpening);

                                content.AdView = ad;
                            }
                            content.State = State.Load;
                            content.LoadAd(CreateRequest());
                            break;
                    }
                }
            }
        }
#endregion

#region LISTENER -------------------------------------------------
        /// <summary>
        /// Registered callbacks, each held once; every SDK event is forwarded to all of them in the
        /// order they were added.
        /// </summary>
        private List<IAdMediatorListener> listeners = new List<IAdMediatorListener>();

        /// <summary>
        /// The comparison is by reference, since == on an interface-typed variable is reference
        /// equality.
        /// </summary>
        public bool HasListener(IAdMediatorListener listener)
        {
            if (listener != null)
            {
                foreach (IAdMediatorListener l in listeners)
                {
                    if (l == listener)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Null listeners and listeners already present are ignored, so a listener never receives
        /// the same event twice.
        /// </summary>
        public void AddListener(IAdMediatorListener listener)
        {
            if (listener != null)
            {
                if (!HasListener(listener))
                {
                    listeners.Add(listener);
                }
            }
        }

        /// <summary>
        /// Null or unregistered listeners are ignored.
        /// </summary>
        public void DelListener(IAdMediatorListener listener)
        {
            if (listener != null)
            {
                if (HasListener(listener))
                {
                    listeners.Remove(listener);
                }
            }
        }

        /// <summary>
        /// Each of the Listener helpers fans one event out over the list; if a listener throws, the
        /// exception leaves the loop and the listeners after it are not called.
        /// </summary>
        private void ListenerOnAdOpening(string adId, string viewId)
        {
            foreach (IAdMediatorListener listener in listeners)
            {
                listener.OnAdOpening(adId, viewId);
            }
        }

        /// <summary>
        /// Raised only by RewardAd_OnAdStarted.
        /// </summary>
        private void ListenerOnAdBegan(string adId, string viewId)
        {
            foreach (IAdMediatorListener listener in listeners)
            {
                listener.OnAdBegan(adId, viewId);
            }
        }

        private void ListenerOnAdClicked(string adId)
        {
            foreach (IAdMediatorListener listener in listeners)
            {
                listener.OnAdClicked(adId);
            }
        }

        private void ListenerOnAdClosed(string adId, string viewId)
        {
            foreach (IAdMediatorListener listener in listeners)
            {
                listener.OnAdClosed(adId, viewId);
            }
        }

        private void ListenerOnAdEnded(string adId, string viewId)
        {
            foreach (IAdMediatorListener listener in listeners)
            {
                listener.OnAdEnded(adId, viewId);
            }
        }

        private void ListenerOnAdFailed(string adId, string error)
        {
            foreach (IAdMediatorListener listener in listeners)
            {
                listener.OnAdFailed(adId, error);
            }
        }

        private void ListenerOnAdLoaded(string adId)
        {
            foreach (IAdMediatorListener listener in listeners)
            {
                listener.OnAdLoaded(adId);
            }
        }

        /// <summary>
        /// Builds a new MediatorReward for each listener, copying Type and Amount from the SDK
        /// reward, so listeners never share one reward object.
        /// </summary>
        private void ListenerOnAdRewarded(string adId, string viewId, Reward reward)
        {
            foreach (IAdMediatorListener listener in listeners)
            {
                listener.OnAdRewarded(adId, viewId, new MediatorReward() { Type = reward.Type, Amount = reward.Amount });
            }
        }

        /// <summary>
        /// Interstitial handlers receive the InterstitialAd created in LoadAd as sender, map it
        /// back with FindContent, update State, then notify listeners.
        /// </summary>
        private void InterstitialAd_OnAdOpening(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;

                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }

        private void InterstitialAd_OnAdLoaded(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Loaded;

                ListenerOnAdLoaded(content.adId);
            }
        }

        /// <summary>
        /// Leaving the application is recorded as Clicked and reported to listeners as a click.
        /// </summary>
        private void InterstitialAd_OnAdLeavingApplication(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;

                ListenerOnAdClicked(content.adId);
            }
        }

        /// <summary>
        /// Failed lets the next Load retry with the same InterstitialAd object.
        /// </summary>
        private void InterstitialAd_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;

                ListenerOnAdFailed(content.adId, e.Message);
            }
        }

        /// <summary>
        /// Listeners are notified first, while AdView still refers to the ad. Then the handlers are
        /// detached, the ad is destroyed and AdView is cleared, so FindContent ignores any later
        /// callback from it. With State Closed and no view, the next LoadAd constructs a new
        /// InterstitialAd.
        /// </summary>
        private void InterstitialAd_OnAdClosed(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;

                ListenerOnAdClosed(content.adId, content.viewId);

                InterstitialAd ad = (InterstitialAd)content.AdView;
                ad.OnAdClosed -= InterstitialAd_OnAdClosed;
                ad.OnAdFailedToLoad -= InterstitialAd_OnAdFailedToLoad;
                ad.OnAdLeavingApplication -= InterstitialAd_OnAdLeavingApplication;
                ad.OnAdLoaded -= InterstitialAd_OnAdLoaded;
                ad.OnAdOpening -= InterstitialAd_OnAdOpening;
                ad.Destroy();
                content.AdView = null;
            }
        }

        /// <summary>
        /// Banner handlers follow the same lookup, update and notify pattern as the interstitial
        /// ones.
        /// </summary>
        private void BannerView_OnAdOpening(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;

                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }

        /// <summary>
        /// Applies the visibility requested through Show and Hide to the freshly loaded banner, so
        /// a Hide issued while loading still takes effect; the mediation adapter class name is only
        /// logged.
        /// </summary>
        private void BannerView_OnAdLoaded(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Loaded;

                BannerView view = sender as BannerView;
                
                Debug.Log("GoogleAdMediator.BannerView_OnAdLoaded() - mediator class: " + view.MediationAdapterClassName());
                
                if (content.Visible)
                {
                    view.Show();
                    content.Visibility = true;
                }
                else
                {
                    view.Hide();
                    content.Visibility = false;
                }

                ListenerOnAdLoaded(content.adId);
            }
        }

        private void BannerView_OnAdLeavingApplication(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;

                ListenerOnAdClicked(content.adId);
            }
        }

        /// <summary>
        /// Failed lets the next Load retry with the same BannerView, which LoadAd reuses.
        /// </summary>
        private void BannerView_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;

                ListenerOnAdFailed(content.adId, e.Message);
            }
        }

        /// <summary>
        /// Unlike an interstitial, the banner view is kept after closing; Closed only allows LoadAd
        /// to send another request to it.
        /// </summary>
        private void BannerView_OnAdClosed(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;

                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }

        /// <summary>
        /// Tells listeners that playback began but leaves State unchanged.
        /// </summary>
        private void RewardAd_OnAdStarted(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                ListenerOnAdBegan(content.adId, content.viewId);
            }
        }

        /// <summary>
        /// Rewarded keeps LoadAd blocked until the close callback sets Closed.
        /// </summary>
        private void RewardAd_OnAdRewarded(object sender, Reward e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Rewarded;

                ListenerOnAdRewarded(content.adId, content.viewId, e);
            }
        }

        private void RewardAd_OnAdOpening(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;

                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }

        /// <summary>
        /// The sender is the shared singleton, so the entry found is the earliest rewarded entry
        /// that holds it; the adapter class name is only logged.
        /// </summary>
        private void RewardAd_OnAdLoaded(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                RewardBasedVideoAd view = sender as RewardBasedVideoAd;

                Debug.Log("GoogleAdMediator.RewardAd_OnAdLoaded() - mediator class: " + view.MediationAdapterClassName());
                
                content.State = State.Loaded;

                ListenerOnAdLoaded(content.adId);
            }
        }

        private void RewardAd_OnAdLeavingApplication(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;

                ListenerOnAdClicked(content.adId);
            }
        }

        /// <summary>
        /// Failed lets the next Load retry a request on the shared instance.
        /// </summary>
        private void RewardAd_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;

                ListenerOnAdFailed(content.adId, e.Message);
            }
        }

        /// <summary>
        /// The shared instance is kept; Closed lets the next LoadAd request a new video on it.
        /// </summary>
        private void RewardAd_OnAdClosed(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;

                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }

        /// <summary>
        /// Native handlers mirror the banner ones, except that loading neither applies Visible nor
        /// calls Show or Hide on the view.
        /// </summary>
        private void NativeAd_OnAdOpening(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Opening;

                ListenerOnAdOpening(content.adId, content.viewId);
            }
        }

        /// <summary>
        /// Only logs the adapter class name, sets Loaded and notifies listeners; any visibility
        /// change has to come through Show.
        /// </summary>
        private void NativeAd_OnAdLoaded(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                NativeExpressAdView view = sender as NativeExpressAdView;

                Debug.Log("GoogleAdMediator.NativeAd_OnAdLoaded() - mediator class: " + view.MediationAdapterClassName());

                content.State = State.Loaded;

                ListenerOnAdLoaded(content.adId);
            }
        }

        private void NativeAd_OnAdLeavingApplication(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Clicked;

                ListenerOnAdClicked(content.adId);
            }
        }

        private void NativeAd_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Failed;

                ListenerOnAdFailed(content.adId, e.Message);
            }
        }

        /// <summary>
        /// The native view is kept after closing; Closed lets LoadAd request again on the same
        /// object.
        /// </summary>
        private void NativeAd_OnAdClosed(object sender, EventArgs e)
        {
            ContentState content = FindContent(sender);
            if (content != null)
            {
                content.State = State.Closed;

                ListenerOnAdClosed(content.adId, content.viewId);
            }
        }
#endregion
    }
}
