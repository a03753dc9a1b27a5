/*
 * Carries a service failure to error callbacks: a code, a readable message, and optional lists of
 * details keyed by name.
 */
using UnityEngine;

namespace EldeTo
{
    public class ServiceError
    {
        public ServiceErrorCode ErrorCode;
        public string ErrorMessage;
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> ErrorDetails;
    }
}
