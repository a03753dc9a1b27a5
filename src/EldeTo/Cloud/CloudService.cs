/*
 * Gives game code one static entry point to whichever ICloudService backend is held in Current,
 * which is inherited from BaseService, so callers never reach the backend directly. Most
 * callback-based methods follow the same path. If Current is null, the error callback gets
 * ServiceNotAvailable. If the backend reports no session, it gets NotLoggedIn. Otherwise the call
 * and both callbacks go to the backend unchanged, and the backend alone decides when and whether
 * they fire. LoginWithProfile skips the session check. The synchronous profile getters at the end
 * return null instead of reporting an error when no backend is selected.
 */
using UnityEngine;
using System.Collections.Generic;
using EldeTo.Messaging.Messages;
using EldeTo.Messaging;

namespace EldeTo.Cloud
{
    public class CloudService : BaseService<ICloudService>
    {

        /// <summary>
        /// Stored in PlayerPrefs under the key CloudServicePermission as 1 or 0, so the choice
        /// persists across runs. A key that was never written reads as 0, so permission is false
        /// until it is set explicitly.
        /// </summary>
        public static bool PermissionGranted
        {
            get
            {
                return PlayerPrefs.GetInt("CloudServicePermission", 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt("CloudServicePermission", value ? 1 : 0);
            }
        }

        /// <summary>
        /// Null both when no backend is selected and when the backend itself has no profile, so a
        /// null here does not tell the caller which case applies.
        /// </summary>
        public static IUserProfile Profile
        {
            get
            {
                return Current != null ? Current.Profile : null;
            }
        }

        /// <summary>
        /// Compares user IDs rather than references, so a different profile object for the same
        /// user still counts as logged in. Returns false with no backend or no session; when a
        /// session exists, profile must be non-null because its UserId is read.
        /// </summary>
        public static bool IsUserLoggedIn(IUserProfile profile)
        {
            if (IsLoggedIn)
            {                
                return Current.Profile.UserId == profile.UserId;
            }

            return false;
        }

        /// <summary>
        /// Reads as false when no backend is selected, so callers that only need a yes or no can
        /// skip their own null check on Current.
        /// </summary>
        public static bool IsLoggedIn
        {
            get
            {
                return Current != null ? Current.IsLoggedIn : false;
            }
        }

        /// <summary>
        /// A plain delegate field rather than an event, so any code can assign, replace or invoke
        /// it. It stays null until a handler is assigned, so invokers must check it first.
        /// </summary>
        public static System.Action UserNotAuthenticated;

        /// <summary>
        /// Builds a fresh ServiceError on every call and invokes the callback synchronously, before
        /// the calling wrapper returns. When the callback is null, the failure is dropped without
        /// any other signal.
        /// </summary>
        static void ServiceNotSelectedError(System.Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError()
                {
                    ErrorCode = ServiceErrorCode.ServiceNotAvailable,
                    ErrorMessage = "CloudService not selected.",
                });
            }
        }

        /// <summary>
        /// Same shape as ServiceNotSelectedError but with the NotLoggedIn code, for when a backend
        /// exists but has no active session.
        /// </summary>
        static void ServiceNotLoggedInError(System.Action<ServiceError> errorCallback)
        {
            if (errorCallback != null)
            {
                errorCallback(new ServiceError()
                {
                    ErrorCode = ServiceErrorCode.NotLoggedIn,
                    ErrorMessage = "Not logged in.",
                });
            }
        }

        /// <summary>
        /// Has no IsLoggedIn guard because this call is what opens a session. createAccount is
        /// passed through untouched, and only a missing backend is reported from here.
        /// </summary>
        public static void LoginWithProfile(IUserProfile userProfile, bool createAccount, System.Action<LoginResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                Current.LoginWithProfile(userProfile, createAccount, resultCallback, errorCallback);
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Linking needs an existing session, so unlike login it is refused with NotLoggedIn when a
        /// backend is selected but not logged in.
        /// </summary>
        public static void LinkWithProfile(IUserProfile userProfile, System.Action<LoginResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.LinkWithProfile(userProfile, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Forwards to the backend's UnlinkWithProfile behind the same two guards as
        /// LinkWithProfile: backend first, then session.
        /// </summary>
        void UnlinkWithSocialService(IUserProfile userProfile, System.Action<LoginResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.UnlinkWithProfile(userProfile, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// The checks run in a fixed order, backend presence before session. A missing backend is
        /// therefore reported as ServiceNotAvailable, never NotLoggedIn. itemId and virtualCurrency
        /// reach the backend without validation.
        /// </summary>
        public static void PurchaseItem(string itemId, string virtualCurrency, System.Action<PurchaseResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.PurchaseItem(itemId, virtualCurrency, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Same guard order as PurchaseItem and the same PurchaseResult callback type, but no
        /// currency is passed, so any cost rules are left to the backend.
        /// </summary>
        public static void UnlockItem(string itemId, System.Action<PurchaseResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.UnlockItem(itemId, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// used is forwarded as given. Any rule about zero, negative or larger-than-owned counts is
        /// up to the backend.
        /// </summary>
        public static void ConsumeItem(string itemId, int used, System.Action<CloudConsumeResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.ConsumeItem(itemId, used, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Inventory is fetched only through the backend in this form. GetUserItems near the end is
        /// the synchronous, session-free alternative that takes a profile.
        /// </summary>
        public static void GetUserInventory(System.Action<CloudInventoryResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.GetUserInventory(resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// amount is forwarded untouched, so the backend handles its sign and any overflow.
        /// Subtraction goes through SubCurrency, a separate entry point.
        /// </summary>
        public static void AddCurrency(string currency, int amount, System.Action<CloudUserCurrencyResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.AddCurrency(currency, amount, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Mirrors AddCurrency with the same guards and the same CloudUserCurrencyResult callback
        /// type.
        /// </summary>
        public static void SubCurrency(string currency, int amount, System.Action<CloudUserCurrencyResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.SubCurrency(currency, amount, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// The callback form of an overloaded name. It needs a session, while the profile-taking
        /// GetUserData further down returns a value directly and needs only a backend.
        /// </summary>
        public static void GetUserData(List<string> keys, System.Action<UserDataResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.GetUserData(keys, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// The dictionary is forwarded as passed, with keys mapped to string values. How the
        /// backend treats empty or null values is decided there.
        /// </summary>
        public static void SetUserData(Dictionary<string, string> UserData, System.Action<UserDataResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.SetUserData(UserData, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Reports into the same UserDataResult callback type as GetUserData, so callers reuse one
        /// handler for both.
        /// </summary>
        public static void GetUserReadOnlyData(List<string> keys, System.Action<UserDataResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.GetUserReadOnlyData(keys, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// key, bitIndex and bitLength are forwarded as given. How they are interpreted is entirely
        /// up to the backend, and the result arrives as a UserDataResult.
        /// </summary>
        public static void AddBit(string key, int bitIndex, int bitLength, System.Action<UserDataResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.AddBit(key, bitIndex, bitLength, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Counterpart of AddBit with identical parameters and guards.
        /// </summary>
        public static void DelBit(string key, int bitIndex, int bitLength, System.Action<UserDataResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.DelBit(key, bitIndex, bitLength, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Takes the initial value for key as a string and forwards it under the usual
        /// backend-then-session guards.
        /// </summary>
        public static void InitBits(string key, string value, System.Action<UserDataResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.InitBits(key, value, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Callback form of GetGameData. Although the request is about game data rather than user
        /// data, it still refuses to run without a session.
        /// </summary>
        public static void GetGameData(List<string> keys, System.Action<GameDataResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.GetGameData(keys, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Statistics are passed as string-to-int pairs. The same UserStatisticsResult callback
        /// type is used by GetUserStatistics.
        /// </summary>
        public static void SetUserStatistics(Dictionary<string, int> UserStatistics, System.Action<UserStatisticsResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.SetUserStatistics(UserStatistics, resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }

        /// <summary>
        /// Takes no keys, so which statistics come back is decided by the backend.
        /// </summary>
        public static void GetUserStatistics(System.Action<UserStatisticsResult> resultCallback, System.Action<ServiceError> errorCallback)
        {
            if (Current != null)
            {
                if (Current.IsLoggedIn)
                {
                    Current.GetUserStatistics(resultCallback, errorCallback);
                }
                else
                {
                    ServiceNotLoggedInError(errorCallback);
                }
            }
            else
            {
                ServiceNotSelectedError(errorCallback);
            }
        }        

        /// <summary>
        /// The synchronous getters from here on need a backend but no session, so they can be
        /// called for any profile. A null result can mean no backend or a null answer from the
        /// backend, and callers cannot tell which.
        /// </summary>
        public static Dictionary<string, int> GetCurrencies(IUserProfile profile)
        {
            return Current != null ? Current.GetCurrencies(profile) : null;
        }

        /// <summary>
        /// Overload of GetUserData that returns directly instead of taking callbacks. It applies no
        /// login check, unlike the callback version.
        /// </summary>
        public static UserDataResult GetUserData(IUserProfile profile)
        {
            return Current != null ? Current.GetUserData(profile) : null;
        }

        public static UserDataResult GetUserDataReadOnly(IUserProfile profile)
        {
            return Current != null ? Current.GetUserDataReadOnly(profile) : null;
        }

        public static GameDataResult GetGameData(IUserProfile profile)
        {
            return Current != null ? Current.GetGameData(profile) : null;
        }

        /// <summary>
        /// Returns whatever array the backend hands back, or null without a backend.
        /// </summary>
        public static CloudItem[] GetUserItems(IUserProfile profile)
        {
            return Current != null ? Current.GetUserItems(profile) : null;
        }

    }
}
