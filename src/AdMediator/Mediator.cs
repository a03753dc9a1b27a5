/*
 * Coordinates ad requests across the ad-network components attached to the same GameObject,
 * keeping one ContentState per configured ad id. Awake makes the first instance the static
 * Instance, and Initialize builds the states from the selector's settings, sorts the networks by
 * Priority, wires listeners, hides initially hidden banners, seeds show intervals and starts
 * autoloads. Static wrappers forward caller requests to Instance, while network callbacks arrive
 * through IAdNetworkListener, fan out to listeners and static events, and drive the fallback walk
 * in _AdFailedToLoad. Interval counters and timestamps, removed ad types and the sleep span
 * persist in PlayerPrefs across sessions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AdMediator
{
    /// <summary>
    /// Every network it drives must be a component on this same GameObject, because Initialize
    /// finds them with GetComponents.
    /// </summary>
    public class Mediator : MonoBehaviour, IAdNetworkListener
    {
        /// <summary>
        /// Runtime record for one ad id in mStates. current is the network responsible for the id,
        /// loading blocks a second request until a result or close clears it, coroutine is a
        /// pending delayed reload that _Destroy can stop, and viewId is kept so later shows reuse
        /// it.
        /// </summary>
        internal class ContentState
        {
            /// <summary>
            /// Only banner code ever sets this to false, so for full-screen types it stays true
            /// from construction and from _Destroy.
            /// </summary>
            public bool visible;
            public bool loading;
            public bool autoLoad;
            public IAdMediator current;
            public AdType type;
            public Coroutine coroutine;
            public string viewId;
        }

        /// <summary>
        /// Global events
        /// </summary>
        #region Global events

        private static bool isSleeping = false;
        /// <summary>
        /// Actions queued from any thread run in Update on Unity's main thread; enqueue and drain
        /// both lock the queue itself, so they never interleave.
        /// </summary>
        public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

        /// <summary>
        /// Raised by CallOnAdRewarded after the per-component listeners have been told.
        /// </summary>
        public static event _OnAdRewarded OnAdRewarded;

        public static void CallOnAdRewarded(string adId, string viewId, MediatorReward reward)
        {
            // Skips raising when nothing has subscribed, since invoking a null event delegate
            // would throw.
            if (OnAdRewarded != null)
            {
                OnAdRewarded(adId, viewId, reward);
            }
        }

        /// <summary>
        /// Raised before _AdClosed clears the state, so handlers still see the ad as not yet
        /// reloading.
        /// </summary>
        public static event _OnAdClosed OnAdClosed;

        public static void CallOnAdClosed(string adId, string viewId)
        {
            if (OnAdClosed != null)
            {
                OnAdClosed(adId, viewId);
            }
        }

        #endregion

        /// <summary>
        /// Taken from MediatorSelector.Selector.Settings in Initialize; every method that looks
        /// content up by id reads it, so they rely on Initialize having found settings.
        /// </summary>
        private MediatorSettings mediatorSettings;
        /// <summary>
        /// Ascending Priority order after Initialize; list position is the fallback order used by
        /// _GetNextThatSupportAdType, _GetNext and _GetPrev.
        /// </summary>
        private List<IAdMediator> mMediators = new List<IAdMediator>();
        /// <summary>
        /// Holds at most one entry, the IAdMediatorListener component found on this GameObject
        /// during Initialize.
        /// </summary>
        private List<IAdMediatorListener> mListeners = new List<IAdMediatorListener>();
        /// <summary>
        /// Only ids that were enabled, non-empty, not removed at startup and first in the settings
        /// get an entry, so later calls with any other id find no state and do nothing.
        /// </summary>
        private Dictionary<string, ContentState> mStates = new Dictionary<string, ContentState>();

        /// <summary>
        /// Wait before a full-screen autoload ad is requested again after every network failed; the
        /// inspector limits it to 10–60 seconds.
        /// </summary>
        [Header("Request Properties")]
        [Range(10f, 60f)]
        public float FailRequestDelay = 10f;

        /// <summary>
        /// Set only by the first Mediator to wake; the static wrappers do nothing or return a
        /// fallback while it is null.
        /// </summary>
        internal static Mediator Instance { get; private set; }

        /// <summary>
        /// The whole queue is drained under the lock; the lock is reentrant, so an action that
        /// enqueues another sees it run in the same frame, while an action that throws leaves the
        /// rest for the next frame.
        /// </summary>
        public void Update()
        {
            lock (ExecuteOnMainThread)
            {
                while (ExecuteOnMainThread.Count > 0)
                {
                    ExecuteOnMainThread.Dequeue().Invoke();
                }
            }
        }

        /// <summary>
        /// StartCoroutine must run on the main thread, so starting is deferred to the next Update;
        /// when no Instance exists the coroutine is dropped.
        /// </summary>
        public static void MakeCoroutine(IEnumerator coroutine)
        {
            if (Instance)
            {
                lock (ExecuteOnMainThread)
                {
                    ExecuteOnMainThread.Enqueue(() =>
                    {
                        Instance.StartCoroutine(coroutine);
                    });
                }
            }
        }

        /// <summary>
        /// Falls back to MediatorStore.None when no selector exists, and ViewMode falls back to
        /// ViewMode.None the same way.
        /// </summary>
        public static MediatorStore Store
        {
            get { return MediatorSelector.Selector != null ? MediatorSelector.Selector.Store : MediatorStore.None; }
        }
        public static ViewMode ViewMode
        {
            get { return MediatorSelector.Selector != null ? MediatorSelector.Selector.ViewMode : ViewMode.None; }
        }

        /// <summary>
        /// A later Mediator destroys its own GameObject, so a copy placed in another scene never
        /// initializes. clearRemoveState wipes the persisted removed types before Initialize reads
        /// them through _IsTypeRemoved.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;

                if (clearRemoveState)
                {
                    AdsRemoved = AdType.None;
                }

               Initialize();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Removes the scene handler Initialize added; for a destroyed duplicate this is a no-op,
        /// since removing a delegate that was never added changes nothing.
        /// </summary>
        private void OnDestroy()
        {
            SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        }

        /// <summary>
        /// Inspector flag read once in Awake.
        /// </summary>
        public bool clearRemoveState;
        /// <summary>
        /// Guards Initialize so setup runs at most once per component.
        /// </summary>
        private bool initialized = false;
        private void Initialize()
        {
            if (!initialized)
            {
                initialized = true;

                // Each scene change forwards the new scene name to MediatorViewSettings.
                SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;

                mStates.Clear();
                mMediators.Clear();

                mediatorSettings = MediatorSelector.Selector.Settings;

                if (mediatorSettings != null)
                {
                    AdContent content;
                    // Example: contents Banner "a" enabled, Interstitial "b" disabled, Banner "a"
                    // again gives mStates a single entry "a" built from the first entry.
                    for (int i = 0, count = mediatorSettings.Contents.Length; i < count; i++)
                    {
                        content = mediatorSettings.Contents[i];
                        if (content.Enabled)
                        {
                            if (!string.IsNullOrEmpty(content.Id))
                            {
                                if (!_IsTypeRemoved(content.Id))
                                {
                                    if (!mStates.ContainsKey(content.Id))
                                    {
                                        mStates.Add(content.Id, new ContentState() { type = content.Type, autoLoad = content.AutoLoadNextAd, visible = true, current = null });
                                    }
                                }
                            }
                        }
                    }

                    // With no states nothing else is set up, yet the object below is still kept
                    // alive across scenes.
                    if (mStates.Count > 0)
                    {
                        if (mediatorSettings.ViewMode != ViewMode.None)
                        {
                            // HouseAdsOnly takes HouseAdMediator components without a platform
                            // check; other modes take every IAdMediator component whose
                            // IsSupportedPlatform returns true.
                            if (mediatorSettings.ViewMode == ViewMode.HouseAdsOnly)
                            {
                                HouseAdMediator[] house = GetComponents<HouseAdMediator>();
                                // GetComponents returns an empty array when none exist, so then
                                // nothing is added.
                                if (house != null)
                                    mMediators.AddRange(house);
                            }
                            else
                            {
                                IAdMediator[] meds = GetComponents<IAdMediator>();
                                for (int i = 0, count = meds.Length; i < count; i++)
                                {
                                    if (meds[i].IsSupportedPlatform())
                                    {
                                        mMediators.Add(meds[i]);
                                    }
                                }
                            }
                            // Ascending Priority, so a lower value is tried first; List.Sort is
                            // not stable, so networks with equal Priority may end in any order.
                            mMediators.Sort(delegate (IAdMediator a, IAdMediator b)
                            {
                                if (a.Priority < b.Priority)
                                {
                                    return -1;
                                }
                                else if (a.Priority > b.Priority)
                                {
                                    return 1;
                                }
                                return 0;
                            });
                        }

                        IAdMediatorListener listener = GetComponent<IAdMediatorListener>();
                        if (listener != null)
                        {
                            mListeners.Add(listener);
                        }

                        // Each network is initialized and then given its own
                        // MediatorNetworkListener built from it and this Mediator.
                        for (int i = 0, length = mMediators.Count; i < length; i++)
                        {
                            mMediators[i].Init();
                            mMediators[i].AddListener(new MediatorNetworkListener(mMediators[i], this));
                        }

                        // Runs after the networks exist because _Hide tells each one to hide, and
                        // before autoload so an initially hidden banner already has visible false
                        // when load results decide to show or hide.
                        SetupHiddenAds();
                        SetupIntervals();

                        // The static flag is a cache used by _Load, _Show and _IsLoaded;
                        // UpdateSleepState refreshes it first after 10 seconds and then every 30.
                        isSleeping = IsSleeping;
                        if (!IsSleeping)
                        {
                            AutoLoadAds();
                        }

                        InvokeRepeating("UpdateSleepState", 10f, 30f);
                    }

                    // The object survives scene loads whenever settings exist, even if no state
                    // was built.
                    DontDestroyOnLoad(gameObject);
                }
                else
                {
                    // Without settings there is nothing to mediate, so the GameObject is removed.
                    Destroy(gameObject);
                }
            }
        }

        private void SceneManager_activeSceneChanged(Scene fromScene, Scene toScene)
        {
            MediatorViewSettings.ActivateScene(toScene.name);
        }

        /// <summary>
        /// Order follows dictionary enumeration, not the settings order.
        /// </summary>
        public string[] GetBannersIds()
        {
            List<string> banners = new List<string>();
            foreach (KeyValuePair<string, ContentState> pair in mStates)
            {
                if (pair.Value.type == AdType.Banner)
                {
                    banners.Add(pair.Key);
                }
            }
            return banners.ToArray();
        }

        /// <summary>
        /// Banners are matched to the scene: shown when listed and not already marked visible,
        /// hidden when unlisted or when sceneState is null. Listed full-screen ads are shown on
        /// every call, still subject to the interval check in _Show, and each reuses its stored
        /// viewId.
        /// </summary>
        internal void ActivateBySceneState(SceneState sceneState)
        {
            foreach (KeyValuePair<string, ContentState> pair in mStates)
            {
                switch (pair.Value.type)
                {
                    case AdType.Banner:
                        {
                            if (sceneState != null)
                            {
                                if (sceneState.HasContent(pair.Key))
                                {
                                    if (!_IsSetToVisible(pair.Key))
                                    {
                                        _Show(pair.Key, mStates[pair.Key].viewId);
                                    }
                                }
                                else
                                {
                                    if (_IsSetToVisible(pair.Key))
                                    {
                                        _Hide(pair.Key);
                                    }
                                }
                            }
                            else
                            {
                                if (_IsSetToVisible(pair.Key))
                                {
                                    _Hide(pair.Key);
                                }
                            }
                        }
                        break;
                    case AdType.Interstitial:
                    case AdType.Rewarded:
                    case AdType.Video:
                        if (sceneState != null)
                        {
                            if (sceneState.HasContent(pair.Key))
                            {
                                _Show(pair.Key, mStates[pair.Key].viewId);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// _Hide sets visible false and tells every network to hide; an id with no state, such as a
        /// later duplicate, is ignored there.
        /// </summary>
        private void SetupHiddenAds()
        {
            AdContent content;
            for (int i = 0, count = mediatorSettings.Contents.Length; i < count; i++)
            {
                content = mediatorSettings.Contents[i];
                if (content.Enabled)
                {
                    if (content.Type == AdType.Banner)
                    {
                        if (content.InitiallyHidden)
                        {
                            _Hide(content.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seeds the interval store at every start, overwriting values persisted earlier.
        /// </summary>
        private void SetupIntervals()
        {
            AdContent content;
            for (int i = 0, count = mediatorSettings.Contents.Length; i < count; i++)
            {
                content = mediatorSettings.Contents[i];

                if (content.Enabled && content.Type == AdType.Interstitial || content.Type == AdType.Video || content.Type == AdType.Rewarded)
                {
                    switch (content.IntervalType)
                    {
                        case AdIntervalType.Counter:
                            {
                                // A counter seeded to 0 passes the first _IsShowTime check because
                                // 0 % (Interval + 1) is 0; seeded to 1, the first show must wait
                                // for the counter to reach Interval + 1.
                                SetIntervalValue(content.Id, content.ViewOnIntervalStart ? 0 : 1);
                            }
                            break;
                        case AdIntervalType.Timer:
                            {
                                // A timestamp one day back makes any Timer interval up to a day
                                // already over, while Now makes the first show wait Interval
                                // seconds.
                                SetIntervalTime(content.Id, content.ViewOnIntervalStart ? DateTime.Now.AddDays(-1) : DateTime.Now);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for every enabled autoload content; _Load itself drops ids that are removed,
        /// unknown, already loading, or requested while sleeping.
        /// </summary>
        private void AutoLoadAds()
        {
            AdContent content;
            for (int i = 0, count = mediatorSettings.Contents.Length; i < count; i++)
            {
                content = mediatorSettings.Contents[i];
                if (content.Enabled)
                {
                    if (content.AutoLoadNextAd)
                    {
                        _Load(content.Id);
                    }
                }
            }
        }

        /// <summary>
        /// With no network assigned, the first one in priority order that supports the type is
        /// chosen, loading is set and that network is asked to load. If none supports the type,
        /// nothing happens and loading stays false. A successful load through _AdLoaded leaves
        /// loading set; it is cleared by _SetMediator, the end of the failure walk, _AdClosed or
        /// _Destroy.
        /// </summary>
        private void _Load(string adId)
        {
            if (!string.IsNullOrEmpty(adId))
            {
                // With no networks there is nothing to choose, so the request is dropped before
                // any lookup.
                if (mMediators.Count <= 0)
                {
                    return;
                }

                if (!_IsTypeRemoved(adId))
                {
                    if (!isSleeping)
                    {
                        ContentState state;
                        if (mStates.TryGetValue(adId, out state))
                        {
                            switch (state.type)
                            {
                                case AdType.Banner:
                                    if (!state.loading)
                                    {
                                        if (state.current == null)
                                        {
                                            state.current = _GetNextThatSupportAdType(null, state.type);
                                        }

                                        if (state.current != null)
                                        {
                                            state.loading = true;
                                            // Banners are asked to load again even when already
                                            // loaded, unlike the full-screen case below.
                                            state.current.Load(adId);
                                        }
                                    }
                                    break;
                                case AdType.Interstitial:
                                case AdType.Rewarded:
                                case AdType.Video:
                                    if (!state.loading)
                                    {
                                        if (state.current == null)
                                        {
                                            state.current = _GetNextThatSupportAdType(null, state.type);
                                        }

                                        if (state.current != null)
                                        {
                                            // A full-screen ad already held by its network is not
                                            // requested a second time.
                                            if (!state.current.IsLoaded(adId))
                                            {
                                                state.loading = true;
                                                state.current.Load(adId);
                                            }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            else
            {
                // An empty id is only logged; no state changes.
                Debug.Log("Mediator._LoadAd() - adId was empty or null");
            }
        }

        /// <summary>
        /// Banners are marked visible, given a network if none is assigned, and shown even if not
        /// loaded yet. Full-screen ads are shown only when _IsShowTime passes, and then by
        /// whichever network has the ad loaded, which need not be state.current.
        /// </summary>
        private void _Show(string adId, string viewId)
        {
            if (mMediators.Count <= 0)
            {
                return;
            }

            if (!_IsTypeRemoved(adId))
            {
                if (!isSleeping)
                {
                    ContentState state;
                    if (mStates.TryGetValue(adId, out state))
                    {
                        switch (state.type)
                        {
                            case AdType.Banner:
                                {
                                    // Set before any network exists, so a banner asked to show
                                    // keeps its wish and _ShowBanner or a later load result
                                    // honours it.
                                    state.visible = true;

                                    if (state.current == null)
                                    {
                                        state.current = _GetNextThatSupportAdType(null, state.type);
                                    }

                                    if (state.current != null)
                                    {
                                        state.viewId = viewId;
                                        state.current.Show(adId, viewId);
                                    }
                                }
                                break;
                            case AdType.Interstitial:
                            case AdType.Rewarded:
                            case AdType.Video:
                                {
                                    AdContent content = mediatorSettings.FindContentWithId(adId);
                                    if (_IsShowTime(adId))
                                    {
                                        Dictionary<string, object> parameters = new Dictionary<string, object>();

                                        parameters["AdItem"] = adId;

                                        // The event is recorded before any network is checked, so
                                        // it counts show attempts that passed the interval,
                                        // including ones where nothing was loaded.
                                        UnityEngine.Analytics.Analytics.CustomEvent("AdShow", parameters);

                                        // The first network, in priority order, that has this ad
                                        // loaded is told to show it, and the interval is moved
                                        // forward once.
                                        for (int i = 0, length = mMediators.Count; i < length; i++)
                                        {
                                            if (mMediators[i].IsLoaded(adId))
                                            {
                                                switch (content.IntervalType)
                                                {
                                                    case AdIntervalType.Counter:
                                                        {
                                                            // The interval moves forward only when some network
                                                            // actually had the ad loaded.
                                                            SetIntervalValue(adId, GetIntervalValue(adId) + 1);
                                                        }
                                                        break;
                                                    case AdIntervalType.Timer:
                                                        {
                                                            SetIntervalTime(adId, DateTime.Now);
                                                        }
                                                        break;
                                                }

                                                state.viewId = viewId;
                                                mMediators[i].Show(adId, viewId);
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Outside show time a counter still advances, so it counts
                                        // every attempt. Example with Interval 2 starting at 1:
                                        // attempt at 1 fails and stores 2, attempt at 2 fails and
                                        // stores 3, attempt at 3 passes since 3 % 3 is 0. A timer
                                        // is left untouched.
                                        switch (content.IntervalType)
                                        {
                                            case AdIntervalType.Counter:
                                                {
                                                    SetIntervalValue(adId, GetIntervalValue(adId) + 1);
                                                }
                                                break;
                                            case AdIntervalType.Timer:
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every network is told to hide, not only current, so a banner left by an earlier fallback
        /// network is also hidden. Non-banner ids are ignored, and neither removal nor sleep is
        /// checked.
        /// </summary>
        private void _Hide(string adId)
        {
            if (mMediators.Count <= 0)
            {
                return;
            }

            ContentState state;
            if (mStates.TryGetValue(adId, out state))
            {
                if (state.type == AdType.Banner)
                {
                    state.visible = false;

                    for (int i = 0, length = mMediators.Count; i < length; i++)
                    {
                        mMediators[i].Hide(adId);
                    }
                }
            }
        }

        //Hide all visible banners (useful to hide the banner and keep the visible state)
        private void _HideBanner()
        {
            // visible is left unchanged so _ShowBanner can bring back the same set; banners
            // without a current network are skipped.
            foreach (KeyValuePair<string, ContentState> pair in mStates)
            {
                ContentState state = pair.Value;
                if (state.type == AdType.Banner)
                {
                    if (state.current != null)
                    {
                        for (int i = 0, length = mMediators.Count; i < length; i++)
                        {
                            mMediators[i].Hide(pair.Key);
                        }
                    }
                }
            }
        }

        //Show all banners marked as visible (useful to show the banner and keep the visible state)
        private void _ShowBanner()
        {
            // Uses each banner's stored viewId and does not check removed types or sleep.
            foreach (KeyValuePair<string, ContentState> pair in mStates)
            {
                ContentState state = pair.Value;
                if (state.type == AdType.Banner)
                {
                    if (state.visible && state.current != null)
                    {
                        state.current.Show(pair.Key, state.viewId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the state to its starting shape, stops a pending delayed reload and tells every
        /// network to destroy the id. The entry stays in mStates, so a later _Load can start over
        /// from the top-priority network unless the type has been removed.
        /// </summary>
        private void _Destroy(string adId)
        {
            ContentState state;
            if (mStates.TryGetValue(adId, out state))
            {
                state.visible = true;

                state.current = null;
                state.loading = false;

                if (state.coroutine != null)
                {
                    StopCoroutine(state.coroutine);
                }

                for (int i = 0, length = mMediators.Count; i < length; i++)
                {
                    mMediators[i].Destroy(adId);
                }
            }
        }

        /// <summary>
        /// Unknown ids count as removed, which makes public calls with an id missing from settings
        /// do nothing. Otherwise the type is removed when all its bits are in AdsRemoved; example:
        /// Banner against Banner|Video gives Banner, so it is removed.
        /// </summary>
        private bool _IsTypeRemoved(string adId)
        {
            AdContent content = mediatorSettings.FindContentWithId(adId);
            return content != null ? (content.Type & AdsRemoved) == content.Type : true;
        }

        //Return true if the content is loaded
        private bool _IsLoaded(string adId)
        {
            // True when any network holds the ad, not only current; false when the type is removed
            // or while sleeping.
            if (!_IsTypeRemoved(adId))
            {
                if (!isSleeping)
                {
                    for (int i = 0, length = mMediators.Count; i < length; i++)
                    {
                        if (mMediators[i].IsLoaded(adId))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The coroutine is kept in the state so _Destroy can stop it.
        /// </summary>
        private void _Load(string adId, float delay)
        {
            ContentState state;
            if (mStates.TryGetValue(adId, out state))
            {
                state.coroutine = StartCoroutine(LoadAd(adId, delay));
            }
        }

        /// <summary>
        /// The coroutine reference is cleared before _Load, so the state never holds a finished
        /// coroutine; mStates entries are never removed, so the indexer lookup finds it.
        /// </summary>
        private IEnumerator LoadAd(string adId, float delay)
        {
            yield return new WaitForSeconds(delay);
            mStates[adId].coroutine = null;

            _Load(adId);
        }

        /// <summary>
        /// Unknown ids read as not visible.
        /// </summary>
        private bool _IsSetToVisible(string adId)
        {
            return mStates.ContainsKey(adId) ? mStates[adId].visible : false;
        }

        // Verify if the ad can be showed. 
        //  Will return true if the ad is null or empty
        //  Will return true if the interval is over 
        //      Counter: the interval distance have to be over (1 will always return true)
        //      Timer: the interval time distance for the ad has to be over
        private bool _IsShowTime(string adId)
        {
            // Only content that is not removed, while awake, of a full-screen or Native type, is
            // checked against its interval; every other path falls through to the final return
            // true.
            if (!string.IsNullOrEmpty(adId))
            {
                AdContent content = mediatorSettings.FindContentWithId(adId);
                if (content != null)
                {
                    if ((content.Type & AdsRemoved) == 0)
                    {
                        if (!isSleeping)
                        {
                            switch (content.Type)
                            {
                                case AdType.Banner:
                                    //Banners doesnt have delay
                                    break;
                                case AdType.Interstitial:
                                case AdType.Rewarded:
                                case AdType.Native:
                                case AdType.Video:
                                    {
                                        switch (content.IntervalType)
                                        {
                                            case AdIntervalType.Counter:
                                                {
                                                    int value = GetIntervalValue(adId);
                                                    // Passes when the counter is a multiple of Interval
                                                    // + 1. Example with Interval 2: values 0, 3 and 6
                                                    // pass, 1, 2, 4 and 5 do not; with Interval 0 every
                                                    // value passes.
                                                    bool time = (value % (content.Interval + 1)) == 0;
                                                    return time;
                                                }
                                            case AdIntervalType.Timer:
                                                {
                                                    DateTime defaultDate = GetIntervalTime(adId);
                                                    TimeSpan ts = DateTime.Now - defaultDate;

                                                    // Interval is read as seconds. Example: Interval 30,
                                                    // stored time 10:00:00, now 10:00:20 gives 20
                                                    // seconds, so false; at 10:00:30 it becomes true.
                                                    return ts >= TimeSpan.FromSeconds(content.Interval);
                                                }
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            
            return true;
        }

        // Reset interval for a specified Ad
        private void _ResetShowTime(string adId)
        {
            // A counter restarts at 1, not 0, so with Interval 2 the third attempt after a reset
            // is the one that shows; a timer restarts from now. Removed types and sleep are not
            // checked.
            if (!string.IsNullOrEmpty(adId))
            {
                AdContent content = mediatorSettings.FindContentWithId(adId);
                if (content != null)
                {
                    switch (content.IntervalType)
                    {
                        case AdIntervalType.Counter:
                            {
                                SetIntervalValue(adId, 1);
                            }
                            break;
                        case AdIntervalType.Timer:
                            {
                                SetIntervalTime(adId, DateTime.Now);
                            }
                            break;
                    }
                }
            }
        }

        private int GetIntervalValue(string adId)
        {
            // The key prefixes the id with a fixed word; a missing key reads as 0, which passes
            // the counter check.
            return PlayerPrefs.GetInt("Interval" + adId, 0);
        }

        private void SetIntervalValue(string adId, int value)
        {
            PlayerPrefs.SetInt("Interval" + adId, value);
        }

        /// <summary>
        /// A missing or unparsable stored value yields Now, so a Timer interval then counts from
        /// this moment and only Interval 0 passes at once.
        /// </summary>
        private DateTime GetIntervalTime(string adId)
        {
            DateTime defaultDate = DateTime.Now;
            string data = PlayerPrefs.GetString("Interval" + adId, string.Empty);
            if (DateTime.TryParseExact(data, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out defaultDate))
            {
                return defaultDate;
            }

            return DateTime.Now;
        }

        private void SetIntervalTime(string adId, DateTime datetime)
        {
            // Written with the same fixed invariant format that GetIntervalTime parses, so the
            // round trip keeps local time to the second and drops fractions.
            string data = datetime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            PlayerPrefs.SetString("Interval" + adId, data);
        }

        /// <summary>
        /// When nothing is stored, the getter uses the current time, so the elapsed time in
        /// IsSleeping is about zero.
        /// </summary>
        public static DateTime SleepDate
        {
            get
            {
                string today = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                string str = PlayerPrefs.GetString("MediatorSleepDate", today);
                DateTime time = DateTime.ParseExact(str, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                return time;
            }

            private set
            {
                string str = value.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                PlayerPrefs.SetString("MediatorSleepDate", str);
            }
        }

        /// <summary>
        /// Searches after the given network; null starts from the top, and a network not in the
        /// list also starts from the top because IndexOf returns -1. Example with A and C
        /// supporting banners and B not: after A it returns C, after C it returns null.
        /// </summary>
        public IAdMediator _GetNextThatSupportAdType(IAdMediator mediator, AdType type)
        {
            int next = mediator != null ? mMediators.IndexOf(mediator) + 1 : 0;
            for (int i = next; i < mMediators.Count; i++)
            {
                IAdMediator m = mMediators[i];
                if (m.IsSupportAdType(type))
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Plain neighbour in priority order, regardless of ad type; null gives the first network,
        /// and a network not in the list gives null.
        /// </summary>
        public IAdMediator _GetNext(IAdMediator mediator)
        {
            if (mediator != null)
            {
                for (int i = 0; i < mMediators.Count; i++)
                {
                    if (mMediators[i] == mediator)
                    {
                        return (i + 1 < mMediators.Count) ? mMediators[i + 1] : null;
                    }
                }
                return null;
            }
            return mMediators[0];
        }

        /// <summary>
        /// Mirror of _GetNext: null gives the last network and the first one has no previous.
        /// </summary>
        public IAdMediator _GetPrev(IAdMediator mediator)
        {
            if (mediator != null)
            {
                for (int i = 0; i < mMediators.Count; i++)
                {
                    if (mMediators[i] == mediator)
                    {
                        return (i - 1 >= 0) ? mMediators[i - 1] : null;
                    }
                }
                return null;
            }
            return mMediators[mMediators.Count - 1];
        }

        /// <summary>
        /// Lets a network hand the id over, through the static SetMediator, and clears loading so
        /// the next _Load goes to that network.
        /// </summary>
        public void _SetMediator(string adId, IAdMediator mediator)
        {
            if (mStates.ContainsKey(adId))
            {
                mStates[adId].loading = false;
                mStates[adId].current = mediator;
            }
        }

        /// <summary>
        /// Only banners react. The loaded network becomes current and, while visible, every
        /// lower-priority banner network is told to hide so just one banner shows; higher-priority
        /// networks are not touched and loading stays set.
        /// </summary>
        public void _AdLoaded(string adId, IAdMediator mediator)
        {
            if (mStates.ContainsKey(adId))
            {
                ContentState state = mStates[adId];
                switch (state.type)
                {
                    case AdType.Banner:
                        state.current = mediator;
                        if (state.visible)
                        {
                            for (IAdMediator next = _GetNextThatSupportAdType(mediator, AdType.Banner); next != null; next = _GetNextThatSupportAdType(next, AdType.Banner))
                            {
                                next.Hide(adId);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The fallback walks down the priority list. A banner at the end of the list just stops
        /// and loading is cleared, so a later _Load can try again. A full-screen ad retries from
        /// the top after FailRequestDelay seconds if it autoloads.
        /// </summary>
        public void _AdFailedToLoad(string adId, IAdMediator mediator)
        {
            if (mStates.ContainsKey(adId))
            {
                ContentState state = mStates[adId];
                switch (state.type)
                {
                    case AdType.Banner:
                        {
                            // The next banner network is shown or hidden to match visible before
                            // it loads, and loading stays true throughout the walk.
                            IAdMediator m = _GetNextThatSupportAdType(mediator, state.type);
                            if (m != null)
                            {
                                state.current = m;
                                if (state.visible)
                                {
                                    m.Show(adId, state.viewId);
                                }
                                else
                                {
                                    m.Hide(adId);
                                }
                                m.Load(adId);
                            }
                            else
                            {
                                state.current = null;
                                state.loading = false;
                            }
                        }
                        break;
                    case AdType.Interstitial:
                    case AdType.Rewarded:
                    case AdType.Video:
                        {   
                            // Each failure moves one step down the list, so a request visits
                            // networks in priority order until one loads or the list runs out.
                            IAdMediator m = _GetNextThatSupportAdType(mediator, state.type); 
                            if (m != null)
                            {
                                state.current = m;
                                m.Load(adId);
                            }
                            else
                            {
                                state.current = null;
                                state.loading = false;

                                if (state.autoLoad)
                                {
                                    // Example: FailRequestDelay 10 waits 10 seconds in LoadAd,
                                    // then _Load starts again from the top because current was
                                    // cleared.
                                    _Load(adId, FailRequestDelay);
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Clearing current sends the next load to the top-priority network again; autoload reloads
        /// after a fixed 2 seconds. Banner closes change nothing.
        /// </summary>
        public void _AdClosed(string adId, IAdMediator mediator)
        {
            if(mStates.ContainsKey(adId))
            { 
                ContentState state = mStates[adId];
                switch (state.type)
                {
                    case AdType.Banner:
                        break;
                    case AdType.Interstitial:
                    case AdType.Rewarded:
                    case AdType.Video:
                        {
                            state.current = null;
                            state.loading = false;

                            if (state.autoLoad)
                            {
                                _Load(adId, 2);
                            }
                        }
                        break;
                }
            }
        }

        private bool _IsAdTypeRemoved(AdType type)
        {
            return (type & AdsRemoved) == type;
        }

        /// <summary>
        /// The setter persists the flags before any state is destroyed. A state is destroyed when
        /// its type equals one of the masked flags; example: Banner|Video destroys banner and video
        /// states and leaves interstitials. _Destroy only changes state objects, so enumerating
        /// Keys meanwhile is allowed.
        /// </summary>
        private void _RemoveAdType(AdType types)
        {
            AdsRemoved |= types;
            foreach (string key in mStates.Keys)
            {
                ContentState state = mStates[key];
                if ((types & AdType.Banner) == state.type ||
                    (types & AdType.Interstitial) == state.type ||
                    (types & AdType.Video) == state.type ||
                    (types & AdType.Rewarded) == state.type ||
                    (types & AdType.Native) == state.type)
                {
                    _Destroy(key);
                }
            }
        }

        private void _RemoveAds()
        {
            // _RemoveAdType then ORs All into AdsRemoved again, which stores the same value a
            // second time.
            AdsRemoved = AdType.All;
            _RemoveAdType(AdType.All);
        }

        /// <summary>
        /// Forwarded to every network, whether or not it is current for any ad.
        /// </summary>
        private void _SetVolume(float volume)
        {
            for (int i = 0; i < mMediators.Count; i++)
            {
                mMediators[i].SetVolume(volume);
            }
        }

        /// <summary>
        /// Forwarded to every network, the same way as volume.
        /// </summary>
        private void _SetMuted(bool muted)
        {
            for (int i = 0; i < mMediators.Count; i++)
            {
                mMediators[i].SetMuted(muted);
            }
        }

        /// <summary>
        /// Only a change from sleeping to awake does anything. WakeUpAds clears the stored span,
        /// and autoload ads are requested again here.
        /// </summary>
        public void UpdateSleepState()
        {
            if (isSleeping != IsSleeping)
            {
                // Going to sleep only updates the cache; nothing is hidden or destroyed.
                isSleeping = IsSleeping;
                if (!isSleeping)
                {
                    // WakeUpAds zeroes the stored span so IsSleeping keeps reading false, and the
                    // cache is already false here so AutoLoadAds' loads get through.
                    WakeUpAds();
                    AutoLoadAds();
                }
            }
        }

        /// <summary>
        /// Static entry point for networks; does nothing without an Instance.
        /// </summary>
        public static void SetMediator(string adId, IAdMediator mediator)
        {
            if (Instance != null)
            {
                Instance._SetMediator(adId, mediator);
            }
        }

        public static IAdMediator GetNext(IAdMediator mediator)
        {
            return (Instance != null) ? Instance._GetNext(mediator) : null;
        }

        public static IAdMediator GetPrev(IAdMediator mediator)
        {
            return (Instance != null) ? Instance._GetPrev(mediator) : null;
        }

        /// <summary>
        /// A zero delay loads at once; any other value goes through the LoadAd coroutine.
        /// </summary>
        public static void Load(string adId, float delay = 0)
        {
            if (Instance != null)
            {
                if (delay == 0)
                {
                    Instance._Load(adId);
                }
                else
                {
                    Instance._Load(adId, delay);
                }
            }
        }

        public static void SetVolume(float volume)
        {
            if (Instance != null)
            {
                Instance._SetVolume(volume);
            }
        }

        public static void SetMuted(bool muted)
        {
            if (Instance != null)
            {
                Instance._SetMuted(muted);
            }
        }

        /// <summary>
        /// viewId is optional and is stored in the state for later shows.
        /// </summary>
        public static void Show(string adId, string viewId = null)
        {
            if (Instance != null)
            {
                Instance._Show(adId, viewId);
            }
        }

        /// <summary>
        /// Static entry for _ResetShowTime; does nothing without an Instance.
        /// </summary>
        public static void ResetShowTime(string adId)
        {
            if (Instance != null)
            {
                Instance._ResetShowTime(adId);
            }
        }

        public static void Hide(string adId)
        {
            if (Instance != null)
            {
                Instance._Hide(adId);
            }
        }

        /// <summary>
        /// Hides all banners while keeping their visible flags, so ShowBanner can restore them.
        /// </summary>
        public static void HideBanner()
        {
            if (Instance != null)
            {
                Instance._HideBanner();
            }
        }

        public static void ShowBanner()
        {
            if (Instance != null)
            {
                Instance._ShowBanner();
            }
        }

        public static bool IsSetToVisible(string adId)
        {
            return (Instance != null) ? Instance._IsSetToVisible(adId) : false;
        }

        public static bool IsLoaded(string adId)
        {
            return (Instance != null) ? Instance._IsLoaded(adId) : false;
        }

        /// <summary>
        /// Static entry for _Destroy; the id keeps its state entry.
        /// </summary>
        public static void Destroy(string adId)
        {
            if (Instance != null)
            {
                Instance._Destroy(adId);
            }
        }

        /// <summary>
        /// Without an Instance this reports false, while the instance method returns true for
        /// unknown ids.
        /// </summary>
        public static bool IsShowTime(string adId)
        {
            return (Instance != null) ? Instance._IsShowTime(adId) : false;
        }

        /// <summary>
        /// Flags persist under a fixed key; the default 0 sets no bits. The setter saves
        /// PlayerPrefs at once, which interval writes do not do.
        /// </summary>
        public static AdType AdsRemoved
        {
            get
            {
                return (AdType)PlayerPrefs.GetInt("MediatorAds", 0);
            }
            set
            {
                PlayerPrefs.SetInt("MediatorAds", (int)value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Stored as TimeSpan text and read back with TimeSpan.Parse; a missing value reads as
        /// zero, which means never sleeping.
        /// </summary>
        public static TimeSpan SleepTime
        {
            get
            {
                string ticks = PlayerPrefs.GetString("MediatorSleepTime");
                return (!string.IsNullOrEmpty(ticks) && ticks != string.Empty) ? TimeSpan.Parse(ticks) : TimeSpan.Zero;
            }
            private set
            {
                PlayerPrefs.SetString("MediatorSleepTime", value.ToString());
            }
        }

        /// <summary>
        /// True while less than SleepTime has passed since SleepDate. Example: SetupSleep for one
        /// hour at 10:00 reads as sleeping at 10:30 and awake from 11:00.
        /// </summary>
        public static bool IsSleeping
        {
            get
            {
                DateTime nextSleepTime = SleepDate;
                TimeSpan timeElapsed = DateTime.Now - nextSleepTime;

                return (timeElapsed < SleepTime);
            }
        }

        public static bool IsEnabled
        {
            get
            {
                return (Instance != null) ? Instance.enabled : false;
            }
        }

        /// <summary>
        /// The cache updates at once, so _Load and _Show stop immediately; waking is only noticed
        /// by the periodic UpdateSleepState.
        /// </summary>
        public static void SetupSleep(TimeSpan time)
        {
            SleepTime = time;
            SleepDate = DateTime.Now;
            isSleeping = IsSleeping;
        }

        /// <summary>
        /// Only zeroes the span; the cached flag flips, and autoloads restart, at the next
        /// UpdateSleepState call.
        /// </summary>
        public static void WakeUpAds()
        {
            SleepTime = TimeSpan.Zero;
        }

        public static void RemoveAds()
        {
            if (Instance != null)
            {
                Instance._RemoveAds();
            }
        }

        public static void RemoveAdType(AdType types)
        {
            if (Instance != null)
            {
                Instance._RemoveAdType(types);
            }
        }

        /// <summary>
        /// Without an Instance every type is reported as removed.
        /// </summary>
        public static bool IsAdTypeRemoved(AdType type)
        {
            return (Instance != null) ? Instance._IsAdTypeRemoved(type) : true;
        }

        /// <summary>
        /// Builds a store-specific app URI for the developer id; any other store gives an empty
        /// string, which OpenDeveloperPage treats as nothing to open.
        /// </summary>
        public static string GetDeveloperUrl(MediatorStore store, string developerId)
        {
            string url = string.Empty;
            switch (store)
            {
                case MediatorStore.Amazon:
                    url = "amzn://apps/android?p=" + developerId;
                    break;
                case MediatorStore.AppleStore:
                    url = "itms-apps://itunes.apple.com/artist/id" + developerId + "?uo=4";
                    break;
                case MediatorStore.GooglePlay:
                    url = "market://search?q=" + developerId;
                    break;
            }

            return url;
        }

        /// <summary>
        /// Builds a store-specific app URI for the app id; any other store gives an empty string.
        /// </summary>
        public static string GetStoreUrl(MediatorStore store, string appId)
        {
            string url = string.Empty;
            switch (store)
            {
                case MediatorStore.Amazon:
                    url = "amzn://apps/android?p=" + appId;
                    break;
                case MediatorStore.AppleStore:
                    url = url = "itms-apps://itunes.apple.com/app/id" + appId + "?mt=8";
                    break;
                case MediatorStore.GooglePlay:
                    url = "market://details?id=" + appId;
                    break;
            }

            return url;
        }

        /// <summary>
        /// Uses the store from the selector's Settings, not the Store property.
        /// </summary>
        public static string GetStoreUrl(string appId)
        {
            if (MediatorSelector.Selector != null)
            {
                return GetStoreUrl(MediatorSelector.Selector.Settings.Store, appId);
            }

            return string.Empty;
        }

        /// <summary>
        /// Opens the URL only when both the id and the built URL are non-empty.
        /// </summary>
        public static void OpenStore(string appId)
        {
            if (!string.IsNullOrEmpty(appId))
            {
                string url = GetStoreUrl(appId);
                if (!string.IsNullOrEmpty(url))
                {
                    Debug.Log("Mediator.OpenStore() - OpenURL() - " + url);
                    Application.OpenURL(url);
                }
            }
        }

        public static string GetDeveloperUrl(string developerId)
        {
            if (MediatorSelector.Selector != null)
            {
                return GetDeveloperUrl(MediatorSelector.Selector.Settings.Store, developerId);
            }

            return string.Empty;
        }

        /// <summary>
        /// Logs the id and the built URL, then opens only a non-empty URL.
        /// </summary>
        public static void OpenDeveloperPage(string developerId)
        {
            Debug.Log("Mediator.OpenDeveloperPage() - developerId: " + developerId);
            if (!string.IsNullOrEmpty(developerId))
            {
                string url = GetDeveloperUrl(developerId);
                Debug.Log("Mediator.OpenDeveloperPage() - url: " + url);
                if (!string.IsNullOrEmpty(url))
                {
                    Application.OpenURL(url);
                }
            }
        }

        /// <summary>
        /// Forwarded to the listeners without the network; no state changes.
        /// </summary>
        void IAdNetworkListener.OnInitialized(IAdMediator mediator)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnInitialized();
            }
        }

        /// <summary>
        /// Listeners hear of the load before _AdLoaded updates the state.
        /// </summary>
        void IAdNetworkListener.OnAdLoaded(IAdMediator mediator, string adId)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnAdLoaded(adId);
            }
            _AdLoaded(adId, mediator);
        }

        /// <summary>
        /// Listeners, then the static event, then _AdClosed, which may schedule a reload.
        /// </summary>
        void IAdNetworkListener.OnAdClosed(IAdMediator mediator, string adId, string viewId)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnAdClosed(adId, viewId);
            }
            CallOnAdClosed(adId, viewId);
            _AdClosed(adId, mediator);
        }

        /// <summary>
        /// Listeners get the error text, then the fallback walk picks the next network.
        /// </summary>
        void IAdNetworkListener.OnAdFailed(IAdMediator mediator, string adId, string error)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnAdFailed(adId, error);
            }
            _AdFailedToLoad(adId, mediator);
        }

        void IAdNetworkListener.OnAdOpening(IAdMediator mediator, string adId, string viewId)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnAdOpening(adId, viewId);
            }
        }

        void IAdNetworkListener.OnAdClicked(IAdMediator mediator, string adId)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnAdClicked(adId);
            }
        }

        void IAdNetworkListener.OnAdBegan(IAdMediator mediator, string adId, string viewId)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnAdBegan(adId, viewId);
            }
        }

        void IAdNetworkListener.OnAdEnded(IAdMediator mediator, string adId, string viewId)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnAdEnded(adId, viewId);
            }
        }

        /// <summary>
        /// The reward reaches the listeners and then the static event; no ad state changes.
        /// </summary>
        void IAdNetworkListener.OnAdRewarded(IAdMediator mediator, string adId, string viewId, MediatorReward reward)
        {
            for (int i = 0; i < mListeners.Count; i++)
            {
                mListeners[i].OnAdRewarded(adId, viewId, reward);
            }
            CallOnAdRewarded(adId, viewId, reward);
        }
    }
}
