using System;
using System.Collections.Generic;
using CyveTix;
using CyveTix.Game.Data;
using EldeTo.Cloud;
using EldeTo.Economy;
using EldeTo.Gamer;
using EldeTo.Login;
using EldeTo.News;
using EldeTo.Social;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

namespace EldeTo
{
    //  Delegates ---------------------------------------------------------------
    public delegate void UserConnected(Inventory inventory);
    /// <summary>
    /// Connecting passes the whole inventory; disconnecting passes only its id.
    /// </summary>
    public delegate void UserDisconnected(string inventoryId);
    public delegate void InventoryStateChanged();

    // ENUMS -------------------------------------------------------------------
    [Serializable]
    public enum PurchaseType
    {
        /// <summary>
        /// Numbering is implicit, Consumable 0 to Child 4. Inserting members shifts serialized
        /// values.
        /// </summary>
        Consumable, // Can be bought many times and is consumed when it has been used, e.g. extra lifes
        NonConsumable, // Buy once and lives ever after, e.g. extra areas
        Subscription, // Subscription period, e.g. season tickets
        Free, // No currencies needed and cannot be replaced, e.g. free items with paid items
        Child // For advanced grouping of items
    }

    /// <summary>
    /// Where is content hosted
    /// </summary>
    [Serializable]
    public enum ContentHosted
    {
        /// <summary>
        /// An unset field is 0, which is None, so this must be assigned before use.
        /// </summary>
        None, // Invalid value
        Locally, // On Device
        Store, // In Resource
        Url // At an url
    }

    /// <summary>
    /// Bit operations
    /// </summary>
    [Serializable]
    public enum BitOperation
    {
        Add,
        Del
    }

    /// <summary>
    /// Type of content bundles items
    /// </summary>
    [Serializable]
    public enum BundleItemType
    {
        Currency,
        VirtualGood,
        Item,
        Table
    }

    /// <summary>
    /// Where should data be stored.
    /// </summary>
    [Serializable]
    public enum DataStored
    {
        /// <summary>
        /// Local is 0, so fields default to device-only storage unless set otherwise.
        /// </summary>
        Local, // Local on device
        Cloud, // In cloud, user can change
        ManualCloud, // In cloud, user cannot need to call update cloud
        CloudReadOnly // In cloud, user cannot change
    }

    /// <summary>
    /// Type of values in game data
    /// </summary>
    [Serializable]
    public enum GameDataType
    {
        Integer,
        String,
        Float,
        RandomInteger,
        RandomFloat
    }

    //  Enums -------------------------------------------------------------------
    [Serializable]
    public enum FakeStoreUI
    {
        Default = 0,
        Standard = 1,
        Developer = 2
    }

    public enum ServiceErrorCode
    {
        /// <summary>
        /// Success is 0, so a default-initialized code reads as success.
        /// </summary>
        Success = 0,
        Unknown = 1,
        UserCancelled = 2,

        /// <summary>
        /// Purchase codes start at 1002. The values 1000 and 1001 are taken by ServiceNotReady and
        /// ServiceNotAvailable further down.
        /// </summary>
        ExistingPurchasePending = 1002,
        PaymentDeclined = 1003,
        /// <summary>
        /// UnknownApplication and ProductUnavailable share 1004, and the next two share 1005. Equal
        /// values compare equal, so a switch cannot list both names and ToString may print either.
        /// </summary>
        UnknownApplication = 1004,
        ProductUnavailable = 1004,
        NoProductsAvailable = 1005,
        PurchasingUnavailable = 1005,
        SignatureInvalid = 1006,
        DuplicateTransaction = 1007,

        NotLoggedIn = 1100,
        LoginProcessNotFinished = 1101,
        AccountAlreadyLinked = 1102,
        AccountBanned = 1103,
        AccountNotFound = 1104,
        AccountNotLinked = 1111,
        ValidationError = 1112,
        RateLimitExceeded = 1113,
        DeviceAlreadyLinkded = 1114,
        DeciveNotLinked = 1115,
        DuplicateEmail = 1116,
        DuplicateUsername = 1117,
        EmailAddressNotAvailable = 1118,
        ExpiredAuthToken = 1119,
        FacebookAPIError = 1120,
        FailedByPaymentProvider = 1121,
        FailedToConsumeEntitlement = 1122,
        FailedToGetEntitlements = 1123,
        FileNotFound = 1124,
        FreeTierCannotHaveVirtualCurrency = 1125,
        InsufficientFunds = 1126,
        InternalServerError = 1127,
        InvalidAccount = 1128,
        InvalidBundleID = 1129,
        InvalidBuyerInfo = 1130,
        InvalidContainerItem = 1131,
        InvalidContentType = 1132,
        InvalidCurrencyCode = 1133,
        InvalidDeveloper = 1134,
        InvalidDeviceID = 1135,
        InvalidEmailAddress = 1136,
        InvalidEmailOrPassword = 1137,
        InvalidFacebookToken = 1138,
        InvalidItemId = 1139,
        InvalidItemProperties = 1140,
        InvalidJSONContent = 1141,
        InvalidParams = 1142,
        InvalidPassword = 1143,
        InvalidPaymentProvider = 1144,
        InvalidPlatform = 1145,
        InvalidPublisherId = 1146,
        InvalidPurchaseTransactionStatus = 1147,
        InvalidReceipt = 1148,
        InvalidRegion = 1149,
        InvalidReportDate = 1150,
        InvalidRequest = 1151,
        InvalidSessionTicket = 1152,
        InvalidTicket = 1153,
        InvalidTitleForDeveloper = 1154,
        InvalidTitleId = 1155,
        InvalidUsername = 1156,
        InvalidUsernameOrPassword = 1157,
        InvalidUserStatistics = 1158,
        InvalidVirtualCurrency = 1159,
        ItemNotFound = 1160,
        ItemNotOwned = 1161,
        LinkedAccountAlreadyClaimed = 1162,
        LinkedDeviceAlreadyClaimed = 1163,
        LinkedIdentifierAlreadyClaimed = 1164,
        /// <summary>
        /// LinkedAccountNotSupported and NameNotAvailable both equal 1165 and cannot be told apart
        /// once converted.
        /// </summary>
        LinkedAccountNotSupported = 1165,
        NameNotAvailable = 1165,
        KeyNotOwned = 1166,
        NoRealMoneyPriceForCatalogItem = 1167,
        NoRemainingUses = 1168,
        NotAuthenticated = 1169,
        NotAuthorized = 1170,
        NotAuthorizedByTitle = 1171,
        PlayerNotInGame = 1172,
        ReceiptAlreadyUsed = 1173,
        ReceiptCancelled = 1174,
        ReceiptContainsMultipleInAppItems = 1175,
        ReceiptDoesNotContainInAppItems = 1176,
        RegistrationIncomplete = 1177,
        RegistrationSessionNotFound = 1178,
        ServerFailedToStart = 1179,
        /// <summary>
        /// These four reuse 1000 to 1003, overlapping ExistingPurchasePending (1002) and
        /// PaymentDeclined (1003).
        /// </summary>
        ServiceNotReady = 1000,
        ServiceNotAvailable = 1001,
        ServiceAlreadyInitialized = 1002,
        ServiceIsBusy = 1003,
        StatisticCountLimitExceeded = 1180,
        StatisticNameConflict = 1181,
        StatisticNotFound = 1182,
        StatisticVersionInvalid = 1183,
        TitleNameConflicts = 1184,
        TitleNotActivated = 1185,
        TooManyKeys = 1186,
        UnableToConnectToDatabase = 1187,
        UnknownError = 1188,
        /// <summary>
        /// Numbers count down from 1110 to 1105 here, filling the gap below AccountNotLinked
        /// (1111).
        /// </summary>
        UsernameNotAvailable = 1110,
        UsersAreAlreadyFriends = 1109,
        ValueAlreadyExist = 1108,
        VersionNotFound = 1107,
        WrongPrice = 1106,
        WrongVirtualCurrency = 1105
    };

    /// <summary>
    /// How should price information be presented
    /// </summary>
    [Serializable]
    public enum PriceType
    {
        Normal,
        Time
    }

    /// <summary>
    /// List of all dravodore stores.
    /// </summary>
    [Serializable]
    public enum DravodoreStore
    {
        /// <summary>
        /// None is 0, and the real stores run implicitly from Simulator 1 to Tizen 16.
        /// </summary>
        None,
        Simulator,
        AppleStore,
        GooglePlay,
        Amazon,
        Windows,
        WP8,
        MacStore,
        SlideMe,
        Nokia,
        Samsumg,
        Yandex,
        Appland,
        Aptoide,
        AppMall,
        Fortumo,
        Tizen,

        // Virtual Stores
        VirtualStore_1 = 30,
        /// <summary>
        /// Virtual stores are fixed from 30 upward, so new real stores can take 17 to 29 without
        /// shifting them.
        /// </summary>
        VirtualStore_2 = 31,
        VirtualStore_3 = 32,
        VirtualStore_4 = 33,
        VirtualStore_5 = 34
    }

    //  Static classes ----------------------------------------------------------

    /// <summary>
    /// Data Stored Keys
    /// </summary>
    public static class CurrencyKeys
    {
        public const string RM = "RM"; // Real money
        public const string VC = "VC"; // Virtual Currency
        public const string CO = "CO"; // Gold
    }

    public static class GameDataKeys
    {
        public const string PremiumUserThemes = "PremiumUserThemes";
    }

    public static class StatisticKeys
    {
        public const string DailyChallengeCompleted = "DailyChallengeCompleted";
        public const string DealsSolved = "DealsSolved";
        public const string DealsSolvedOnRow = "DealsSolvedOnRow";
        public const string TotalScores = "TotalScores";
    }

    /// <summary>
    /// Data Stored Keys
    /// </summary>
    public static class UserDataKeys
    {
        /// <summary>
        /// Each range has its own key, stored under its exact string. Renaming a constant changes
        /// the key that data is saved under.
        /// </summary>
        public const string GCDaily2010to2020 = "GCDaily2010to2020";
        public const string GCDaily2020to2030 = "GCDaily2020to2030";
        public const string GCDaily2030to2040 = "GCDaily2030to2040";
        public const string GCDaily2040to2050 = "GCDaily2040to2050";
    }
}
