/*
 * A GameObject named CloudKeyStore whose Response logs the received JSON string and hands it to
 * CloudKeyStore.Response.
 */
using UnityEngine;

namespace EldeTo.Cloud
{
    public class CloudKeyStoreListener : MonoBehaviour
    {
        public static void Create()
        {
            GameObject go = new GameObject();

            go.AddComponent<CloudKeyStoreListener>();

            go.name = "CloudKeyStore";
        }

        void Awake()
        {
            // Survives scene loads, so responses still arrive after the scene changes.
            DontDestroyOnLoad(gameObject);
        }

        void Response(string json)
        {
            Debug.Log("CloudKeyStoreListener.Response() json: " + json);

            CloudKeyStore.Response(json);
        }
    }
}
