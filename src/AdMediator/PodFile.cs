/*
 * Serializable name-and-version pair whose ToString prints only the version after a fixed prefix.
 */
using UnityEngine;

namespace AdMediator
{
    [System.Serializable]
    public class PodFile
    {
        public string Name;

        public string Version;

        public override string ToString()
        {
            return "POD " + Version;
        }

    }
}
