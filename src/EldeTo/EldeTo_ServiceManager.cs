/*
 * Defines the shared contracts for EldeTo services: initialization callbacks, a base service
 * interface that reports name, readiness, initialization and login state, a login controller, a
 * login service, and the user profile with its per-network ids and keyed fields.
 */
using System;
using System.Collections.Generic;
using EldeTo;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Gamer;
using EldeTo.Localization;
using EldeTo.Login;
using EldeTo.Promotion;
using EldeTo.Purchase;
using EldeTo.Validation;
using EldeTo.News;
using EldeTo.Social;
using UnityEngine;
using UnityEngine.SceneManagement;
using CyveTix;
using CyveTix.Game.Data;
using UnityEngine.Purchasing;

namespace EldeTo
{
    // Delegates -----------------------------------------------
    public delegate void OnInitializeFailed(ServiceError error);
    /// <summary>
    /// Generic so that each service's success callback receives the concrete service type, e.g.
    /// OnInitializeSucceeded&lt;ICloudService&gt;.
    /// </summary>
    public delegate void OnInitializeSucceeded<T>(T service);

    // Interfaces ----------------------------------------------
    public interface IBaseService
    {
        string ServiceName { get; }
        bool IsReady { get; }
        bool IsInitialized { get; }
        bool IsLoggedIn { get; }

        /// <summary>
        /// setup defaults to null, so callers may initialize a service with only its Type.
        /// </summary>
        void Initialize(Type type, Dictionary<string, string> setup = null);
    }

    public interface ILoginController
    {
        void Initialize();
        void LaunchLoginProcess(Action<bool> callback);
        bool HasConfirmed();
        bool IsLoginTime();
        void ConfirmPermissions(Action<bool> callback);
        void Logout();
    }

    public interface ILoginService
    {
        IUserProfile Profile { get; }
        /// <summary>
        /// Takes a profile argument rather than reading Profile, so any profile can be checked
        /// against this service.
        /// </summary>
        bool IsUserLoggedIn(IUserProfile profile);
        bool Authenticating { get; }

        void Login(Action<LoginResult> resultCallback, Action<ServiceError> errorCallback);
        void Logout();
        void Rename(string name, Action<string> resultCallback, Action<ServiceError> errorCallback);
    }

    public interface IUserProfile
    {
        string UserId { get; }
        string Name { get; }
        string UserName { get; }
        string ServiceName { get; }
        string PFUserId { get; }
        string CloudId { get; }
        string GamerId { get; }
        string LocalId { get; }
        string FacebookId { get; }
        string TwitterId { get; }
        string DeviceIdAndroid { get; }
        string DeviceIdIos { get; }
        Sprite UserSprite { get; }

        void Save();
        /// <summary>
        /// Each HasXxx method pairs with the property of the same name, e.g. HasCloudId with
        /// CloudId.
        /// </summary>
        bool HasField(string key);
        void DelField(string key);
        bool HasUserName();
        bool HasName();
        bool HasPFUserId();
        bool HasLocalId();
        bool HasGamerId();
        bool HasCloudId();
        bool HasFacebookId();
        bool HasTwitterId();
        bool HasDeviceIdAndroid();
        bool HasDeviceIdIos();

        /// <summary>
        /// The indexer reads and writes values typed as object, so callers must cast what they
        /// read.
        /// </summary>
        object this[string key] { get; set; }
    }
}
