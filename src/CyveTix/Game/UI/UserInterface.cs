/*
 * Declares the callback raised when a UI scene's transition state changes, and a listener
 * interface that receives UnityEngine events.
 */
using System;
using CyveTix;
using CyveTix.Game.Data;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Gamer;
using EldeTo.Localization;
using EldeTo.Login;
using EldeTo.News;
using EldeTo.Social;
using GoogleMobileAds.Common;
using UnityEngine;

namespace CyveTix.Game.UI
{
    // Delegate ----------------------------------------------------------------
    public delegate void SceneTransitionStateChanged(UIScene scene, UITransitionState state);

    //  Interface ---------------------------------------------------------------
    public interface UIEventListener
    {
        /// <summary>
        /// The @ prefix lets the C# keyword event serve as the parameter name.
        /// </summary>
        void OnEvent(Event @event);
    }
}
