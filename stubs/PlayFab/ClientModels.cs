// Stand-in for the PlayFab SDK's PlayFab.ClientModels: the request and result classes the game uses (data only).
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// The SDK's version also carries key lists such as UserDataKeys and TitleDataKeys that narrow
    /// the answer; without them, each flag here asks for every record of its kind.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetPlayerProfile;
        public bool GetTitleData;
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetUserData;
        /// <summary>
        /// The SDK fills the payload's PlayerStatistics for this flag, but the payload class below
        /// has no such field, so nothing comes back for it.
        /// </summary>
        public bool GetPlayerStatistics;
        public bool GetUserReadOnlyData;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public PlayerProfileModel PlayerProfile;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, UserDataRecord> UserData;
        public uint UserDataVersion;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public uint UserReadOnlyDataVersion;
        public Dictionary<string, string> TitleData;
    }

    public class GetPlayerCombinedInfoRequest
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public string Username;
        public UserTitleInfo TitleInfo;
        public UserCustomIdInfo CustomIdInfo;
        public UserGameCenterInfo GameCenterInfo;
        public UserFacebookInfo FacebookInfo;
        public UserAndroidDeviceInfo AndroidDeviceInfo;
        public UserIosDeviceInfo IosDeviceInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class UserCustomIdInfo
    {
        public string CustomId;
    }

    public class UserGameCenterInfo
    {
        public string GameCenterId;
    }

    public class UserFacebookInfo
    {
        public string FacebookId;
    }

    public class UserAndroidDeviceInfo
    {
        public string AndroidDeviceId;
    }

    public class UserIosDeviceInfo
    {
        public string IosDeviceId;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public string AvatarUrl;
    }

    public class LoginWithPlayFabRequest
    {
        public string TitleId;
        public string Username;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithCustomIDRequest
    {
        public string TitleId;
        public bool? CreateAccount;
        public string CustomId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithFacebookRequest
    {
        public string TitleId;
        public bool? CreateAccount;
        public string AccessToken;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithGameCenterRequest
    {
        public string TitleId;
        public bool? CreateAccount;
        public string PlayerId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    /// <summary>
    /// Unlike the SDK's LoginResult, this one has no EntityToken, LastLoginTime or SettingsForUser.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class RegisterPlayFabUserRequest
    {
        public string TitleId;
        public string Username;
        public string Password;
        public string DisplayName;
        public string Email;
        public bool? RequireBothUsernameAndEmail;
    }

    public class RegisterPlayFabUserResult
    {
        public string PlayFabId;
        public string SessionTicket;
        public string Username;
    }

    public class SendAccountRecoveryEmailRequest
    {
        public string TitleId;
        public string Email;
    }

    public class SendAccountRecoveryEmailResult
    {
    }

    public class AddUsernamePasswordRequest
    {
        public string Username;
        public string Email;
        public string Password;
    }

    public class AddUsernamePasswordResult
    {
        public string Username;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class GetAccountInfoRequest
    {
        public string PlayFabId;
    }

    public class GetAccountInfoResult
    {
        public UserAccountInfo AccountInfo;
    }

    public class LinkFacebookAccountRequest
    {
        public bool? ForceLink;
        public string AccessToken;
    }

    public class LinkFacebookAccountResult
    {
    }

    public class LinkCustomIDRequest
    {
        public string CustomId;
    }

    public class LinkCustomIDResult
    {
    }

    public class LinkGameCenterAccountRequest
    {
        public string GameCenterId;
    }

    public class LinkGameCenterAccountResult
    {
    }

    public class UnlinkFacebookAccountRequest
    {
    }

    public class UnlinkFacebookAccountResult
    {
    }

    public class UnlinkCustomIDRequest
    {
    }

    public class UnlinkCustomIDResult
    {
    }

    public class UnlinkGameCenterAccountRequest
    {
    }

    public class UnlinkGameCenterAccountResult
    {
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }

    public class GetTitleNewsRequest
    {
        public int? Count;
    }

    public class GetTitleNewsResult
    {
        public List<TitleNewsItem> News;
    }

    public class TitleNewsItem
    {
        public string NewsId;
        public string Title;
        public string Body;
        public DateTime Timestamp;
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
        public uint DataVersion;
    }

    /// <summary>
    /// The SDK's record also has LastUpdated and Permission; here only the value is kept.
    /// </summary>
    public class UserDataRecord
    {
        public string Value;
    }

    /// <summary>
    /// The SDK's request also has KeysToRemove and Permission, so with this one keys can only be
    /// added or overwritten, with no public or private marking.
    /// </summary>
    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
        public uint DataVersion;
    }

    public class GetPlayerStatisticsRequest
    {
    }

    public class GetPlayerStatisticsResult
    {
        public List<StatisticValue> Statistics;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    /// <summary>
    /// Only four of the SDK's item fields are here; others such as CatalogVersion, PurchaseDate,
    /// Expiration and CustomData are absent.
    /// </summary>
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public int? RemainingUses;
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class PurchaseItemRequest
    {
        public string CatalogVersion;
        public string ItemId;
        public string StoreId;
        public string VirtualCurrency;
        public string CharacterId;
        public int Price;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }

    public class ConsumeItemRequest
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }

    public class ConsumeItemResult
    {
        public string ItemInstanceId;
        public int RemainingUses;
    }

    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class SubtractUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public string PlayFabId;
        public string VirtualCurrency;
        public int BalanceChange;
        public int Balance;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    /// <summary>
    /// The SDK's result also reports a failing script in Error and the script's output in Logs;
    /// neither field exists here.
    /// </summary>
    public class ExecuteCloudScriptResult
    {
        public object FunctionResult;
        public int Revision;
    }

    public class ValidateIOSReceiptRequest
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptData;
    }

    public class ValidateIOSReceiptResult
    {
    }

    public class ValidateGooglePlayPurchaseRequest
    {
        public string CurrencyCode;
        public uint? PurchasePrice;
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult
    {
    }

    public class ValidateAmazonReceiptRequest
    {
        public string CurrencyCode;
        public int PurchasePrice;
        public string ReceiptId;
        public string UserId;
    }

    public class ValidateAmazonReceiptResult
    {
    }
}
