/*
 * Defines the contract for a cloud backend: account login and linking, purchases and virtual
 * currency, inventory, key-value user and game data, bit fields and statistics, plus a callback
 * type for key updates. Most operations take a result callback and an error callback that receives
 * a ServiceError. A few overloads instead take an IUserProfile and return data directly.
 */
using System;
using System.Collections.Generic;
using EldeTo.Economy;
using EldeTo.Login;
using EldeTo.Purchase;

namespace EldeTo.Cloud
{
    // --------------------------------- Keys --------------------------------------
    public delegate void KeyValueUpdated(string key, object value);

    // --------------------------------- Service -----------------------------------
    public interface ICloudService : IBaseService
    {
        IUserProfile Profile { get; }
        /// <summary>
        /// The new modifier hides IBaseService.IsLoggedIn, so code holding an ICloudService reads
        /// this member while code holding an IBaseService reads the base one.
        /// </summary>
        new bool IsLoggedIn { get; }

        void LoginWithProfile(IUserProfile userProfile, bool createAccount, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback);
        /// <summary>
        /// Link and unlink reuse the LoginResult callback type, so all three account operations
        /// share one result handler shape.
        /// </summary>
        void LinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback);
        void UnlinkWithProfile(IUserProfile userProfile, Action<LoginResult> resultCallback, Action<ServiceError> errorCallback);
        void SetDisplayName(string displayName, Action<string> resultCallback, Action<ServiceError> errorCallback);
        void AddUsernamePassword(string Username, string Password, string Email, Action<string> resultCallback, Action<ServiceError> errorCallback);

        void PurchaseItem(string itemId, string virtualCurrency, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback);
        void UnlockItem(string itemId, Action<PurchaseResult> resultCallback, Action<ServiceError> errorCallback);
        void ConsumeItem(string itemId, int used, Action<CloudConsumeResult> resultCallback, Action<ServiceError> errorCallback);
        void AddCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback, Action<ServiceError> errorCallback);
        void SubCurrency(string currency, int amount, Action<CloudUserCurrencyResult> resultCallback, Action<ServiceError> errorCallback);
        /// <summary>
        /// Unlike the callback methods, GetCurrencies and GetUserItems return immediately for the
        /// given profile, as a currency-to-amount map and an item array.
        /// </summary>
        Dictionary<string, int> GetCurrencies(IUserProfile profile);
        void GetUserInventory(Action<CloudInventoryResult> resultCallback, Action<ServiceError> errorCallback);
        CloudItem[] GetUserItems(IUserProfile profile);

        /// <summary>
        /// GetUserData is overloaded: this one fetches the listed keys through callbacks, while the
        /// IUserProfile overload below returns a UserDataResult directly.
        /// </summary>
        void GetUserData(List<string> keys, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void SetUserData(Dictionary<string, string> UserData, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void GetUserReadOnlyData(List<string> keys, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        /// <summary>
        /// AddBit and DelBit share a signature of key, bitIndex and bitLenght; all three bit
        /// methods report through UserDataResult like the plain user-data calls.
        /// </summary>
        void AddBit(string key, int bitIndex, int bitLenght, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void DelBit(string key, int bitIndex, int bitLenght, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        void InitBits(string key, string value, Action<UserDataResult> resultCallback, Action<ServiceError> errorCallback);
        UserDataResult GetUserData(IUserProfile profile);
        UserDataResult GetUserDataReadOnly(IUserProfile profile);

        void GetGameData(List<string> keys, Action<GameDataResult> resultCallback, Action<ServiceError> errorCallback);
        GameDataResult GetGameData(IUserProfile profile);

        /// <summary>
        /// Statistics are written as a name-to-integer map, so this call stores only integer
        /// values.
        /// </summary>
        void SetUserStatistics(Dictionary<string, int> UserStatistics, Action<UserStatisticsResult> resultCallback, Action<ServiceError> errorCallback);
        void GetUserStatistics(Action<UserStatisticsResult> resultCallback, Action<ServiceError> errorCallback);
    }
}
