/*
 * Groups the plugin's version identifiers as compile-time constants: a number, a display string, a
 * key and a dependency constraint.
 */
using UnityEngine;

namespace EldeTo
{
    public class PluginVersion
    {
        public const int VersionInt = 16;
        public const string VersionString = "0.10";
        public const string VersionKey = "0010";
        public const string PlayServicesVersionConstraint = "LATEST";
    }
}
