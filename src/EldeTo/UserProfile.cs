/*
 * Stores player profiles. Each profile is a set of named string fields plus an open key-value
 * table, persisted as one JSON file per user id under the app's persistent data path. Get hands
 * out one shared instance per id from a static cache and loads from disk on first use, while Save,
 * Del and Remove write or delete the file. PlayerPrefs keys map a service name to a user id and
 * also hold the last user and the remember flag, which the login controller reads to resume a
 * session.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using CyveTix.Extensions;

namespace EldeTo
{
    public class UserProfile : IUserProfile
    {
        // KEYS
        const string name = "name";
        /// <summary>
        /// These strings are the JSON field names; renaming one stops existing profile files from
        /// loading that field.
        /// </summary>
        const string username = "username";
        const string userId = "userId";
        const string first_name = "f_name";
        const string last_name = "l_name";
        const string password = "password";
        const string email = "email";
        const string gender = "gender";
        const string language = "language";
        const string country = "country";
        const string image = "image";
        const string serviceName = "serviceName";
        const string sessionId = "sessionId";
        const string pfuserId = "pfuserId";
        const string cloudId = "cloudId";
        const string localId = "localId";
        const string gamerId = "gamerId";
        const string facebookId = "fbId";
        const string twitterId = "twitId";
        const string device_android = "device_android";
        const string device_ios = "device_ios";
        const string local = "local";

        public const string login_data = "login_data";

        /// <summary>
        /// Shared by every caller of Get: an id returns the same object until Remove drops it, so
        /// edits made through one reference are seen by all.
        /// </summary>
        private static Dictionary<string, UserProfile> profiles = new Dictionary<string, UserProfile>();

        /// <summary>
        /// Holds extra fields set through the indexer.
        /// </summary>
        Dictionary<string, object> Parameters = new Dictionary<string, object>();

        /// <summary>
        /// Every string starts empty except UserName, which starts as "Player"; IsLocal starts true
        /// and there is no sprite. Load overwrites these when a file exists.
        /// </summary>
        public UserProfile(string id)
        {
            // GENERIC FIELDS
            UserId = id;
            ServiceName = string.Empty;
            UserName = "Player";
            Name = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            Password = string.Empty;
            Email = string.Empty;
            Gender = string.Empty;
            Language = string.Empty;
            Country = string.Empty;

            SessionId = string.Empty;
            PFUserId = string.Empty;
            LocalId = string.Empty;
            GamerId = string.Empty;
            CloudId = string.Empty;
            FacebookId = string.Empty;
            TwitterId = string.Empty;
            DeviceIdAndroid = string.Empty;
            DeviceIdIos = string.Empty;
            IsLocal = true;
            UserSprite = null;
        }

        public static string GetUserId(string service)
        {
            // The key is "UserProfile." plus the service name, e.g. "LocalUserService" gives
            // "UserProfile.LocalUserService"; an unset key yields an empty string.
            return PlayerPrefs.GetString("UserProfile." + service, string.Empty);
        }

        public static void SetUserId(string service, string userId)
        {
            PlayerPrefs.SetString("UserProfile." + service, userId);
        }

        /// <summary>
        /// Checks only the stored mapping, not whether a profile file exists.
        /// </summary>
        public static bool HasUserProfile(string service)
        {
            return !string.IsNullOrEmpty(GetUserId(service));
        }

        public static IUserProfile GetUserProfile(string service)
        {
            // Returns the cached or loaded profile for the mapped id, or null when no id is
            // mapped.
            return HasUserProfile(service) ? UserProfile.Get(GetUserId(service)) : null;
        }

        public static void DelUserProfile(string service)
        {
            // Deletes the mapped profile's file and then clears the mapping. With no mapping, Del
            // receives an empty id and does nothing. A cached instance, if any, stays in memory.
            UserProfile.Del(GetUserId(service));
            SetUserId(service, string.Empty);
        }

        public static string LastUser
        {
            get
            {
                return PlayerPrefs.GetString("UserProfile.LastUser", string.Empty);
            }
            set
            {
                PlayerPrefs.SetString("UserProfile.LastUser", value);
            }
        }

        public static bool HasLastUser
        {
            get
            {
                return !string.IsNullOrEmpty(LastUser);
            }
        }

        public static bool RememberLast
        {
            get
            {
                // Stored as an int: only a stored 1 reads as true, and the default 0 means not
                // remembered.
                return PlayerPrefs.GetInt("UserProfile.Remember", 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt("UserProfile.Remember", value ? 1 : 0); 
            }
        }
        //-------------------------------
        #region IUserProfile Fields
        public string UserId { get; set; }

        public string UserName { get; set; }

        public Sprite UserSprite { get; set; }

        public string ServiceName { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Language { get; set; }

        public string Country { get; set; }

        public string Gender { get; set; }

        public string SessionId { get; set; }

        public string PFUserId { get; set; }

        public string CloudId { get; set; }

        public string LocalId { get; set; }

        public string GamerId { get; set; }

        public string FacebookId { get; set; }

        public string TwitterId { get; set; }

        public string DeviceIdAndroid { get; set; }

        public string DeviceIdIos { get; set; }

        public bool IsLocal { get; set; }

        public object this[string key]
        {
            // Reading a missing key returns null; writing adds the key or replaces its value.
            get { return HasField(key) ? Parameters[key] : null; }
            set
            {
                if (HasField(key))
                {
                    Parameters[key] = value;
                }
                else
                {
                    Parameters.Add(key, value);
                }
            }
        }

        public bool HasField(string key)
        {
            return Parameters.ContainsKey(key);
        }

        public void DelField(string key)
        {
            if (Parameters.ContainsKey(key))
            {
                Parameters.Remove(key);
            }
        }

        public bool HasName()
        {
            return !string.IsNullOrEmpty(Name);
        }

        public bool HasUserName()
        {
            return !string.IsNullOrEmpty(UserName);
        }

        public bool HasPFUserId()
        {
            return !string.IsNullOrEmpty(PFUserId);
        }

        public bool HasLocalId()
        {
            return !string.IsNullOrEmpty(LocalId);
        }

        public bool HasGamerId()
        {
            return !string.IsNullOrEmpty(GamerId);
        }

        public bool HasCloudId()
        {
            return !string.IsNullOrEmpty(CloudId);
        }

        public bool HasFacebookId()
        {
            return !string.IsNullOrEmpty(FacebookId);
        }

        public bool HasTwitterId()
        {
            return !string.IsNullOrEmpty(TwitterId);
        }

        public bool HasDeviceIdAndroid()
        {
            return !string.IsNullOrEmpty(DeviceIdAndroid);
        }

        public bool HasDeviceIdIos()
        {
            return !string.IsNullOrEmpty(DeviceIdIos);
        }
        #endregion
        //-------------------------------
        #region User Profile Storage

        private static string FileName(string profileName)
        {
            // An empty name gives an empty path, and callers check the name before using the
            // result.
            if (string.IsNullOrEmpty(profileName)) return string.Empty;
            string encodeProfileName = profileName.Encode();
            // The name passes through the Encode extension, and the file becomes
            // persistentDataPath/pro_<encoded name>.json.
            return Path.Combine(Application.persistentDataPath, "pro_" + encodeProfileName + ".json");
        }

        public void Save()
        {
            // A profile with an empty UserId is never written; FileMode.Create replaces any
            // previous file as a whole.
            if (!string.IsNullOrEmpty(UserId))
            {
                using (Stream destination = File.Open(FileName(UserId), FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter writer = new StreamWriter(destination))
                    {
                        writer.WriteLine(this.ToJSON());
                    }
                }
            }
        }

        private static void Load(UserProfile profile, string profileName)
        {
            // Without a file, the profile keeps its constructor defaults.
            if (!string.IsNullOrEmpty(profileName) && File.Exists(FileName(profileName)))
            {
                using (Stream source = File.Open(FileName(profileName), FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader reader = new StreamReader(source))
                    {
                        profile.FromJSON(reader.ReadToEnd());
                    }
                }
            }
        }

        public static UserProfile Get(string profileName)
        {
            // The cached instance is returned when present. Otherwise a new one is built, loaded
            // from its file if any and cached even when no file existed, so HasProfile is true for
            // that id afterwards. A null name throws from the dictionary lookup.
            if (profiles.ContainsKey(profileName))
            {
                return profiles[profileName];
            }
            UserProfile profile = new UserProfile(profileName);
            Load(profile, profileName);
            profiles.Add(profileName, profile);
            return profile;
        }

        public static void Del(string profileName)
        {
            // Deletes only the file; a cached instance stays, so Get keeps returning it until
            // Remove is called.
            if (!string.IsNullOrEmpty(profileName) && File.Exists(FileName(profileName)))
            {
                File.Delete(FileName(profileName));
            }
        }

        public static bool HasProfile(string profileName)
        {
            // True when the id is cached or has a file; null or empty gives false.
            if (!string.IsNullOrEmpty(profileName))
            {
                return profiles.ContainsKey(profileName) || File.Exists(FileName(profileName));
            }
            return false;
        }

        public static void Remove(string profileName)
        {
            // Drops both the cached instance and the file.
            if (!string.IsNullOrEmpty(profileName))
            {
                if (profiles.ContainsKey(profileName))
                {
                    profiles.Remove(profileName);
                }

                if (File.Exists(FileName(profileName)))
                {
                    File.Delete(FileName(profileName));
                }
            }
        }
        #endregion
        //-------------------------------
        #region JSON Serialization / Unserialization
        public string ToJSON()
        {
            // Writes each named field under its key constant, with IsLocal stored as a boolean.
            var json = new JSON();
            json[userId] = UserId;
            json[username] = UserName;

            json[name] = Name;
            json[first_name] = FirstName;
            json[last_name] = LastName;
            json[password] = Password;
            json[email] = Email;

            json[gender] = Gender;
            json[language] = Language;
            json[country] = Country;

            json[pfuserId] = PFUserId;
            json[cloudId] = CloudId;
            json[localId] = LocalId;
            json[gamerId] = GamerId;
            json[facebookId] = FacebookId;
            json[twitterId] = TwitterId;

            json[device_android] = DeviceIdAndroid;
            json[device_ios] = DeviceIdIos;
            json[serviceName] = ServiceName;
            json[sessionId] = SessionId;

            json[local] = IsLocal;

            var json2 = new JSON();
            if (Parameters.Values.Count > 0)
            {
                foreach (string key in Parameters.Keys)
                {
                    json2[key] = Parameters[key];
                }
            }

            return json.serialized;
        }

        public void FromJSON(string jsonString)
        {
            var json = new JSON(jsonString);
            // Each missing field becomes empty, including UserName, which does not fall back to
            // "Player". Only local defaults to true.
            UserId = json.HasField(userId) ? json.ToString(userId) : string.Empty;
            UserName = json.HasField(username) ? json.ToString(username) : string.Empty;

            Name = json.HasField(name) ? json.ToString(name) : string.Empty;
            FirstName = json.HasField(first_name) ? json.ToString(first_name) : string.Empty;
            LastName = json.HasField(last_name) ? json.ToString(last_name) : string.Empty;
            Password = json.HasField(password) ? json.ToString(password) : string.Empty;
            Email = json.HasField(email) ? json.ToString(email) : string.Empty;

            Gender = json.HasField(gender) ? json.ToString(gender) : string.Empty;
            Language = json.HasField(language) ? json.ToString(language) : string.Empty;
            Country = json.HasField(country) ? json.ToString(country) : string.Empty;

            PFUserId = json.HasField(pfuserId) ? json.ToString(pfuserId) : string.Empty;
            CloudId = json.HasField(cloudId) ? json.ToString(cloudId) : string.Empty;
            LocalId = json.HasField(localId) ? json.ToString(localId) : string.Empty;
            GamerId = json.HasField(gamerId) ? json.ToString(gamerId) : string.Empty;
            FacebookId = json.HasField(facebookId) ? json.ToString(facebookId) : string.Empty;
            TwitterId = json.HasField(twitterId) ? json.ToString(twitterId) : string.Empty;

            DeviceIdAndroid = json.HasField(device_android) ? json.ToString(device_android) : string.Empty;
            DeviceIdIos = json.HasField(device_ios) ? json.ToString(device_ios) : string.Empty;
            ServiceName = json.HasField(serviceName) ? json.ToString(serviceName) : string.Empty;
            SessionId = json.HasField(sessionId) ? json.ToString(sessionId) : string.Empty;

            IsLocal = json.HasField(local) ? json.ToBoolean(local) : true;
        }
        #endregion

        public override string ToString()
        {
            // Password, email and the remaining fields are left out.
            return "UserProfile" +
                " userId: " + UserId +
                " name: " + Name +
                " username: " + UserName +
                " serviceName: " + ServiceName +
                " localId: " + LocalId +
                " gamerId: " + GamerId;
        }
    }
}
