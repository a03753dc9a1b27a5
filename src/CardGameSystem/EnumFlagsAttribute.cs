/*
 * Empty marker PropertyAttribute for tagging serialized fields; it holds no data.
 */
using UnityEngine;

namespace CardGameSystem
{
    public class EnumFlagsAttribute : PropertyAttribute
    {
    }
}
