/*
 * Keeps, per service interface T, a static array of every T component found on one GameObject and
 * a currently selected entry. InitServices must run first: it collects the components and calls
 * Initialize on each. SelectService then picks Current by index or by ServiceName, and falls back
 * to default(T) on any miss. The static events let services report their initialization outcome
 * through CallInitializeSucceeded and CallInitializeFailed.
 */
using UnityEngine;

namespace EldeTo
{
    public class BaseService<T> where T : IBaseService
    {
        /// <summary>
        /// Reset to default(T), which is null for reference types, whenever a selection fails, so
        /// callers must check it before use.
        /// </summary>
        public static T Current { get; protected set; }

        public static T[] Services;

        public static void InitServices(GameObject go)
        {
            if (go != null)
            {
                Services = go.GetComponents<T>();

                foreach (T service in Services)
                {
                    service.Initialize(typeof(T), null);
                }
            }
        }

        public static void SelectService(int index)
        {
            // With two services, index 2 fails this check and clears Current instead of keeping
            // the old selection.
            if (Services != null && index < Services.Length)
            {
                Current = Services[index];

                Debug.Log("Service " + Current.ServiceName + " selected.");
            }
            else
            {
                Current = default(T);
            }
        }

        public static void SelectService(string name)
        {
            if (Services != null && name != null)
            {
                foreach (T service in Services)
                {
                    // The first service with a matching name wins, so later services with the same
                    // name are never selected.
                    if (service.ServiceName == name)
                    {
                        Current = service;
                        return;
                    }
                }
            }

            Current = default(T);
        }

        public static event OnInitializeSucceeded<T> InitializeSucceeded;
        public static event OnInitializeFailed InitializeFailed;

        public static void CallInitializeSucceeded(T service)
        {
            if (InitializeSucceeded != null)
                InitializeSucceeded(service);
        }

        public static void CallInitializeFailed(T service, ServiceError error)
        {
            // Handlers receive only the error.
            if (InitializeFailed != null)
                InitializeFailed(error);
        }

    }
}
