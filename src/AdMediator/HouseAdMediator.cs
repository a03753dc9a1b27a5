/*
 * Serves the app's own bundled ad creatives through the same IAdMediator interface used for other
 * ad sources. Init reads the mediator and house-ad settings, and RegisterAdContents builds two
 * things for each ad id: one ContentState that tracks a single ad view's lifecycle, and a pool of
 * creatives that RequestAd picks from at random. Load creates the matching banner, interstitial or
 * rewarded wrapper on first use and subscribes to its events. The event handlers find the
 * ContentState by sender, update its State and relay the event to every registered listener. Init
 * must run before the other members, since they read the settings and maps it fills.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using AdMediator;
using System;

namespace AdMediator
{
    // House Ad Mediator

    public class HouseAdMediator : MonoBehaviour, IAdMediator
    {
        /// <summary>
        /// Reported through Priority and appended to Name, so instances with priorities 1 and 2 are
        /// named "HouseAdMediator 1" and "HouseAdMediator 2".
        /// </summary>
        public int priority;

        /// <summary>
        /// Filled by Init; RequestAd reads its ViewMode on every call, so RequestAd cannot run
        /// before Init.
        /// </summary>
        MediatorSettings mediatorSettings;

        HouseAdSettings houseSettings;

        /// <summary>
        /// Receivers of every relayed ad event; AddListener keeps this list free of nulls and
        /// duplicates.
        /// </summary>
        List<IAdMediatorListener> listeners = new List<IAdMediatorListener>();
        /// <summary>
        /// Holds one ContentState per registered ad id, created together with that id's first entry
        /// in adServiceContents; both lookup helpers scan it linearly.
        /// </summary>
        List<ContentState> contentList = new List<ContentState>();
        /// <summary>
        /// Maps an ad id to the creatives that may fill it; several house contents sharing an ad id
        /// end up in one list, and RequestAd picks among them.
        /// </summary>
        Dictionary<string, List<Content>> adServiceContents = new Dictionary<string, List<Content>>();                

        /// <summary>
        /// Points at the most recent instance whose Init ran.
        /// </summary>
        public static HouseAdMediator Instance { get; private set; }

        /// <summary>
        /// Chance, in percent, that RequestAd returns nothing in HouseAdsOnly mode: 0 or less never
        /// fails, and 100 or more always fails.
        /// </summary>
        public int FailPercentage;

        #region IAdMediator

        void IAdMediator.SetVolume(float volume)
        {
           
        }

        void IAdMediator.SetMuted(bool muted)
        {
            
        }

        /// <summary>
        /// Both operands are typed object, so this is a reference match: only the exact wrapper
        /// stored in AdView is found. The handlers drop events from any other sender.
        /// </summary>
        ContentState FindContent(object ad)
        {
            if (ad != null)
            {
                foreach (var state in contentList)
                {
                    if (state.AdView == ad)
                    {
                        return state;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null or unregistered id, in which case Destroy, Hide, Load and Show
        /// do nothing and IsLoaded returns false.
        /// </summary>
        ContentState FindContentWithId(string adId)
        {
            if (adId != null)
            {
                foreach (var state in contentList)
                {
                    if (state.adId == adId)
                    {
                        return state;
                    }
                }
            }
            return null;
        }

        public string Name { get { return GetType().Name + " " + Priority; } }
        public int Priority { get { return priority; } }

        bool IAdMediator.IsSupportedPlatform() { return true; }

        /// <summary>
        /// Masks the requested value against each served type: it passes only when all of its set
        /// bits fall inside Banner, Interstitial or Video. Rewarded passes only when nothing but
        /// house ads is shown, matching the filter in RegisterAdContents.
        /// </summary>
        public bool IsSupportAdType(AdType type)
        {
            if ((type & AdType.Banner) == type) { return true; }
            if ((type & AdType.Interstitial) == type) { return true; }
            if ((type & AdType.Video) == type) { return true; }
            if ((type & AdType.Rewarded) == type && mediatorSettings.ViewMode == ViewMode.HouseAdsOnly) { return true; }

            return false;
        }

        /// <summary>
        /// Publishes this instance as Instance, caches both settings objects and registers contents
        /// for the store configured in the mediator settings.
        /// </summary>
        public void Init()
        {
            Instance = this;
            mediatorSettings = MediatorSelector.Selector.Settings;
            houseSettings = HouseAdSettings.Settings;
            RegisterAdContents(mediatorSettings.Store);
        }

        /// <summary>
        /// Registers each house content that has an enabled link for the store, provided the
        /// mediator settings hold an enabled AdContent with the same id whose type isn't removed
        /// and is one this class serves. For example, two house contents both with AdId "x", each
        /// with an enabled link, yield one ContentState for "x" and a two-entry creative list.
        /// </summary>
        void RegisterAdContents(MediatorStore store)
        {
            foreach (var content in houseSettings.contents)
            {
                var adLink = content.GetLinkForStore(store);
                if (adLink != null)
                {
                    // Without mediator settings this yields null, and the content is skipped.
                    var adContent = mediatorSettings != null ? mediatorSettings.GetContent(content.AdId) : null;
                    if (adContent != null && adContent.Enabled && !Mediator.IsAdTypeRemoved(adContent.Type))
                    {
                        // Same type rule as IsSupportAdType: rewarded house ads register only when
                        // nothing but house ads is shown.
                        if (adContent.Type == AdType.Banner ||
                            adContent.Type == AdType.Interstitial ||
                            adContent.Type == AdType.Video ||
                            (adContent.Type == AdType.Rewarded && mediatorSettings.ViewMode == ViewMode.HouseAdsOnly))
                        {
                            // The first creative for an id also creates its ContentState, taking
                            // Position and Type from the AdContent; later creatives for that id
                            // only extend the list.
                            if (!adServiceContents.ContainsKey(content.AdId))
                            {
                                adServiceContents.Add(content.AdId, new List<Content>());
                                contentList.Add(new ContentState { adId = content.AdId, Position = adContent.Position, State = State.None, Visible = true, Type = adContent.Type });
                            }
                            // The link object is stored by reference, so overrides that
                            // HouseAdSettings later applies to it are visible through RequestAd.
                            adServiceContents[content.AdId].Add(new Content { adSprite = content.AdSprite, adId = content.AdId, adLink = adLink, adContent = adContent, RewardType = content.RewardType, RewardAmount = content.RewardAmount });

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a descriptor for one creative of the id, or null when the random failure fires
        /// or the id was never registered.
        /// </summary>
        public HouseAdData RequestAd(string adId)
        {
            // Randomize Fail House Ads
            if (mediatorSettings.ViewMode == ViewMode.HouseAdsOnly && UnityEngine.Random.Range(0, 100) < FailPercentage)
            {
                // Random.Range(0, 100) yields 0 to 99, so with FailPercentage 30 the rolls 0 to 29
                // fail: 30 out of 100.
                return null;
            }

            if (adServiceContents.ContainsKey(adId))
            {
                var adList = adServiceContents[adId];
                // Integer Random.Range excludes its upper bound, so each index from 0 to Count - 1
                // is equally likely. The list is never empty, because it is created together with
                // its first entry.
                var ad = adList[UnityEngine.Random.Range(0, adList.Count)];

                // Each call builds a new descriptor, but Sprite and adLink are the registered
                // objects themselves.
                return new HouseAdData { adId = adId, Sprite = ad.adSprite, adLink = ad.adLink, RewardType = ad.RewardType, RewardAmount = ad.RewardAmount };
            }

            return null;
        }

        /// <summary>
        /// Tears down the view wrapper for the id and resets the state to None, so the next Load
        /// creates and subscribes a fresh wrapper. If no view exists, nothing changes.
        /// </summary>
        public void Destroy(string adId)
        {
            var state = FindContentWithId(adId);
            if (state != null)
            {
                if (state.AdView != null)
                {
                    var type = state.Type;
                    switch (type)
                    {
                        case AdType.Banner:
                            {
                                var bannerAd = state.AdView as AdMediatorBannerAd;
                                bannerAd.Destroy();
                            }
                            break;

                        case AdType.Interstitial:
                        case AdType.Video:
                            {
                                var interstitialAd = state.AdView as AdMediatorInterstitialAd;
                                interstitialAd.Destroy();
                            }
                            break;

                        case AdType.Rewarded:
                            {
                                var rewardedAd = state.AdView as AdMediatorRewardedAd;
                                rewardedAd.Destroy();
                            }
                            break;

                        case AdType.Native:
                            break;
                    }
                    // Cleared for every type, including Native, whose case disposes nothing.
                    state.AdView = null;
                    state.State = State.None;
                }
            }

        }


        /// <summary>
        /// Only banners can be hidden. Visible is cleared even when no view exists yet, so a banner
        /// that finishes loading after this call is hidden by Banner_OnAdLoaded.
        /// </summary>
        public void Hide(string adId)
        {
            var state = FindContentWithId(adId);
            if (state != null && state.Type == AdType.Banner)
            {
                if (state.Visible)
                {
                    state.Visible = false;
                    if (state.AdView != null)
                    {
                        var bannerAd = state.AdView as AdMediatorBannerAd;
                        bannerAd.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Banners count as loaded whenever a view exists; the other types ask their wrapper.
        /// </summary>
        public bool IsLoaded(string adId)
        {
            var state = FindContentWithId(adId);
            return state != null ? state.IsLoaded() : false;
        }

        public void Load(string adId)
        {
            LoadAd(adId);
        }

        /// <summary>
        /// Starts a load only from None, Failed or Closed. In any other state the call is ignored,
        /// so an ad that is loading, loaded or on screen is not requested again until a Closed or
        /// Failed event or Destroy.
        /// </summary>
        void LoadAd(string adId)
        {
            var state = FindContentWithId(adId);
            if (state != null)
            {
                if (state.State == State.None || state.State == State.Failed || state.State == State.Closed)
                {
                    switch (state.Type)
                    {
                        case AdType.Banner:
                            // The wrapper is created and subscribed once per state and reused by
                            // later loads, so handlers are attached a second time only after
                            // Destroy has cleared AdView.
                            if (state.AdView == null)
                            {
                                // Banners take their screen position from the registered
                                // AdContent.
                                var bannerAd = AdMediatorBannerAd.Create(adId, state.Position);

                                bannerAd.OnAdClicked += new OnAdClicked(Banner_OnAdClicked);
                                bannerAd.OnAdClosed += new OnAdClosed(Banner_OnAdClosed);
                                bannerAd.OnAdFailedToLoad += new OnAdFailedToLoad(Banner_OnAdFailedToLoad);
                                bannerAd.OnAdLoaded += new OnAdLoaded(Banner_OnAdLoaded);
                                bannerAd.OnAdOpening += new OnAdOpening(Banner_OnAdOpening);

                                state.AdView = bannerAd;
                            }

                            // Set before the request so that a Load issued meanwhile is rejected
                            // by the state check. Setting it afterwards would overwrite any Loaded
                            // or Failed state that a synchronously raised event had already
                            // stored.
                            state.State = State.Load;

                            state.LoadAd();
                            break;

                        // Interstitial and Video share one wrapper type and one set of handlers.
                        case AdType.Interstitial:
                        case AdType.Video:
                            if (state.AdView == null)
                            {
                                var interstitialAd = new AdMediatorInterstitialAd(adId);
                                interstitialAd.OnAdClicked += new OnAdClicked(Interstitial_OnAdClicked);
                                interstitialAd.OnAdClosed += new OnAdClosed(Interstitial_OnAdClosed);
                                interstitialAd.OnAdFailedToLoad += new OnAdFailedToLoad(Interstitial_OnAdFailedToLoad);
                                interstitialAd.OnAdLoaded += new OnAdLoaded(Interstitial_OnAdLoaded);
                                interstitialAd.OnAdOpening += new OnAdOpening(Interstitial_OnAdOpening);

                                state.AdView = interstitialAd;
                            }

                            state.State = State.Load;
                            state.LoadAd();
                            break;

                        case AdType.Rewarded:
                            if (state.AdView == null)
                            {
                                // Rewarded wrappers also raise Started and Rewarded events, on top
                                // of the five common ones.
                                var rewardedAd = new AdMediatorRewardedAd(adId);
                                rewardedAd.OnAdClicked += new OnAdClicked(Rewarded_OnAdClicked);
                                rewardedAd.OnAdClosed += new OnAdClosed(Rewarded_OnAdClosed);
                                rewardedAd.OnAdFailedToLoad += new OnAdFailedToLoad(Rewarded_OnAdFailedToLoad);
                                rewardedAd.OnAdLoaded += new OnAdLoaded(Rewarded_OnAdLoaded);
                                rewardedAd.OnAdOpening += new OnAdOpening(Rewarded_OnAdOpening);
                                rewardedAd.OnAdRewarded += new OnAdRewarded(Rewarded_OnAdRewarded);
                                rewardedAd.OnAdStarted += new OnAdStarted(Rewarded_OnAdStarted);

                                state.AdView = rewardedAd;
                            }
                            state.State = State.Load;
                            state.LoadAd();
                            break;

                        case AdType.Native:
                            state.State = State.Load;
                            state.LoadAd();
                            break;

                    }
                }
            }
        }

        /// <summary>
        /// A hidden banner is made visible and shown if its view exists; a visible banner is passed
        /// to LoadAd instead. Other types are shown only when their wrapper reports loaded. Every
        /// path returns false, so callers learn the outcome from the listener callbacks.
        /// </summary>
        public bool Show(string adId, string viewId)
        {
            var state = FindContentWithId(adId);
            if (state != null)
            {
                var type = state.Type;

                switch (type)
                {
                    case AdType.Banner:
                        if (state.Visible == false)
                        {
                            state.Visible = true;
                            var bannerAd = state.AdView as AdMediatorBannerAd;
                            if (bannerAd != null)
                            {
                                // Stored so that the event handlers can hand the same viewId back
                                // to listeners for this showing.
                                state.viewId = viewId;
                                var bannerAdView = state.AdView as AdMediatorBannerAd;
                                bannerAdView.Show();
                            }
                        }
                        else
                        {
                            // This is how a banner first appears: a visible banner without a view
                            // is created here, and Banner_OnAdLoaded shows it once it loads.
                            LoadAd(adId);
                        }
                        break;

                    case AdType.Interstitial:
                    case AdType.Video:
                        {
                            var interstitialAd = state.AdView as AdMediatorInterstitialAd;
                            if (interstitialAd != null && interstitialAd.IsLoaded())
                            {
                                state.viewId = viewId;
                                interstitialAd.Show();
                            }
                        }
                        break;

                    case AdType.Rewarded:
                        {
                            var rewardedAd = state.AdView as AdMediatorRewardedAd;
                            if (rewardedAd != null && rewardedAd.IsLoaded())
                            {
                                state.viewId = viewId;
                                rewardedAd.Show();
                            }
                        }
                        break;

                    case AdType.Native:
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Each handler below finds the state by sender, records the new State and relays the event
        /// to listeners; events from unknown senders are ignored.
        /// </summary>
        void Banner_OnAdOpening(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Opening;
                ListenerOnAdOpening(adId, state.viewId);
            }
        }

        /// <summary>
        /// Applies the Visible flag on completion, honouring any Show or Hide issued while the
        /// banner was loading.
        /// </summary>
        void Banner_OnAdLoaded(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Loaded;
                var bannerAd = sender as AdMediatorBannerAd;
                if (state.Visible)
                {
                    bannerAd.Show();
                }
                else
                {
                    bannerAd.Hide();
                }

                ListenerOnAdLoaded(adId);
            }
        }

        void Banner_OnAdFailedToLoad(object sender, string adId, string error)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Failed;
                ListenerOnAdFailed(adId, error);
            }
        }

        /// <summary>
        /// Closed and Failed are the states from which LoadAd will request again.
        /// </summary>
        void Banner_OnAdClosed(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Closed;
                ListenerOnAdClosed(state.adId, state.viewId);
            }
        }

        void Banner_OnAdClicked(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Clicked;
                ListenerOnAdClicked(state.adId);
            }
        }

        void Interstitial_OnAdOpening(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Opening;
                ListenerOnAdOpening(state.adId, state.viewId);
            }

        }

        void Interstitial_OnAdLoaded(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Loaded;
                ListenerOnAdLoaded(state.adId);
            }
        }

        void Interstitial_OnAdClicked(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Clicked;
                ListenerOnAdClicked(state.adId);
            }
        }

        void Interstitial_OnAdFailedToLoad(object sender, string adId, string error)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Failed;
                ListenerOnAdFailed(state.adId, error);
            }
        }

        void Interstitial_OnAdClosed(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                // Moving to Closed lets the next Load request a new interstitial.
                state.State = State.Closed;
                ListenerOnAdClosed(state.adId, state.viewId);
            }
        }

        /// <summary>
        /// For load gating, Started counts as Opening, but it is relayed to listeners as OnAdBegan
        /// rather than OnAdOpening.
        /// </summary>
        void Rewarded_OnAdStarted(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Opening;
                ListenerOnAdBegan(state.adId, state.viewId);
            }
        }

        void Rewarded_OnAdRewarded(object sender, string adId, MediatorReward reward)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                // Rewarded, like Opening and Clicked, blocks reloading until a Closed or Failed
                // event arrives.
                state.State = State.Rewarded;
                ListenerOnAdRewarded(state.adId, state.viewId, reward);
            }
        }

        void Rewarded_OnAdOpening(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Opening;
                ListenerOnAdOpening(state.adId, state.viewId);
            }
        }

        void Rewarded_OnAdLoaded(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Loaded;
                ListenerOnAdLoaded(state.adId);
            }
        }

        void Rewarded_OnAdFailedToLoad(object sender, string adId, string error)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Failed;
                ListenerOnAdFailed(state.adId, error);
            }
        }

        void Rewarded_OnAdClosed(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Closed;
                ListenerOnAdClosed(state.adId, state.viewId);
            }
        }

        void Rewarded_OnAdClicked(object sender, string adId)
        {
            var state = FindContent(sender);
            if (state != null)
            {
                state.State = State.Clicked;
                ListenerOnAdClicked(state.adId);
            }
        }

        #endregion

        #region IAdMediatorListener

        /// <summary>
        /// With an interface-typed operand, == compares references.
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
        /// Null and already-registered listeners are ignored, so each listener receives every event
        /// once.
        /// </summary>
        public void AddListener(IAdMediatorListener listener)
        {
            if (listener != null && HasListener(listener) == false)
            {
                listeners.Add(listener);
            }
        }

        public void DelListener(IAdMediatorListener listener)
        {
            if (listener != null && HasListener(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Listeners are called in registration order. Adding or removing a listener from inside a
        /// callback changes the list during foreach, which throws InvalidOperationException.
        /// </summary>
        void ListenerOnAdOpening(string adId, string viewId)
        {
            foreach (IAdMediatorListener l in listeners)
            {
                l.OnAdOpening(adId, viewId);
            }
        }

        void ListenerOnAdBegan(string adId, string viewId)
        {
            foreach (IAdMediatorListener l in listeners)
            {
                l.OnAdBegan(adId, viewId);
            }
        }

        void ListenerOnAdClicked(string adId)
        {
            foreach (IAdMediatorListener l in listeners)
            {
                l.OnAdClicked(adId);
            }
        }

        void ListenerOnAdClosed(string adId, string viewId)
        {
            foreach (IAdMediatorListener l in listeners)
            {
                l.OnAdClosed(adId, viewId);
            }
        }

        void ListenerOnAdEnded(string adId, string viewId)
        {
            foreach (IAdMediatorListener l in listeners)
            {
                l.OnAdEnded(adId, viewId);
            }
        }

        void ListenerOnAdFailed(string adId, string error)
        {
            foreach (IAdMediatorListener l in listeners)
            {
                l.OnAdFailed(adId, error);
            }
        }

        void ListenerOnAdLoaded(string adId)
        {
            foreach (IAdMediatorListener l in listeners)
            {
                l.OnAdLoaded(adId);
            }
        }

        void ListenerOnAdRewarded(string adId, string viewId, MediatorReward reward)
        {
            foreach (IAdMediatorListener l in listeners)
            {
                l.OnAdRewarded(adId, viewId, reward);
            }
        }

        #endregion

        #region Nested Classes
        /// <summary>
        /// Lifecycle of one ad id: LoadAd moves None, Failed or Closed to Load, and wrapper events
        /// set the later values. Only None, Failed and Closed permit a new load.
        /// </summary>
        public enum State
        {
            None = 0,
            Load,
            Loaded,
            Failed,
            Closed,
            Opening,
            Clicked,
            Rewarded
        }

        /// <summary>
        /// Mutable runtime record for one ad id. AdView holds the wrapper that LoadAd created for
        /// Type, and the casts below rely on that pairing.
        /// </summary>
        internal class ContentState
        {
            public string adId;
            public AdType Type;
            public object AdView;
            public AdPosition Position;
            public State State;
            public bool Visible;

            public string viewId;
            
            /// <summary>
            /// Forwards to the wrapper's own LoadAd; with no view, or for Native, nothing is
            /// requested.
            /// </summary>
            public void LoadAd()
            {
                if (AdView != null)
                {
                    switch (Type)
                    {
                        case AdType.Banner:
                            {
                                var bannerAd = AdView as AdMediatorBannerAd;
                                bannerAd.LoadAd();
                            }
                            break;

                        case AdType.Interstitial:
                        case AdType.Video:
                            {
                                var interstitialAd = AdView as AdMediatorInterstitialAd;
                                interstitialAd.LoadAd();
                            }
                            break;

                        case AdType.Rewarded:
                            {
                                var rewardedAd = AdView as AdMediatorRewardedAd;
                                rewardedAd.LoadAd();
                            }
                            break;

                        case AdType.Native:
                            break;
                    }
                }
            }

            /// <summary>
            /// Banners report true as soon as a view exists, even while their load is still in
            /// progress.
            /// </summary>
            public bool IsLoaded()
            {
                if (AdView != null)
                {
                    switch (Type)
                    {
                        case AdType.Banner:
                            {
                                return true;
                            }

                        case AdType.Interstitial:
                        case AdType.Video:
                            {
                                var interstitialAd = AdView as AdMediatorInterstitialAd;
                                return interstitialAd.IsLoaded();
                            }

                        case AdType.Rewarded:
                            {
                                var rewardedAd = AdView as AdMediatorRewardedAd;
                                return rewardedAd.IsLoaded();
                            }

                        case AdType.Native:
                            {
                                return false;
                            }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// One creative registered for an ad id; RequestAd copies its sprite, link and reward into
        /// a HouseAdData.
        /// </summary>
        internal class Content
        {
            public string adId;
            public Sprite adSprite;
            public HouseAdLink adLink;
            public AdContent adContent;
            public string RewardType;
            public int RewardAmount;
        }

        #endregion
    }
}
