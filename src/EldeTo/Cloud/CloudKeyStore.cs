/*
 * Exposes a static key-value API. Initialize sets a one-time flag and creates the persistent
 * listener object, and later calls do nothing. JSON that reaches Response raises ValueUpdated once
 * for each top-level field.
 */
using UnityEngine;

namespace EldeTo.Cloud
{
    public static class CloudKeyStore
    {
        public static event KeyValueUpdated ValueUpdated;

        public static bool IsInitialized { get; private set; }

        public static void Initialize(string identifier)
        {
            if (!IsInitialized)
            {
                // The flag is set before the listener is created, so repeated Initialize calls
                // create only one listener object.
                IsInitialized = true;

                CloudKeyStoreListener.Create();
            }
        }

        public static bool IsReady()
        {
            return false;
        }

        public static void Synchronize()
        { }

        public static void SetInt(string key, int value)
        { }

        public static int GetInt(string key)
        {
            return 0;
        }

        public static void SetFloat(string key, float value)
        { }

        public static float GetFloat(string key)
        {
            return 0;
        }

        public static void SetBool(string key, bool value)
        { }

        public static bool GetBool(string key)
        {
            return false;
        }

        public static void SetString(string key, string value)
        { }

        public static string GetString(string key)
        {
            return string.Empty;
        }

        public static void Response(string jsonString)
        {
            // Parsing is skipped entirely when nobody is subscribed to ValueUpdated.
            if (ValueUpdated != null)
            {
                JSON responseBoby = new JSON(jsonString);

                foreach (string key in responseBoby.fields.Keys)
                {
                    ValueUpdated(key, responseBoby[key]);
                }
            }
        }
    }
}
