/*
 * Serializable data that pairs a match type and an effect group with a deck group, held both as a
 * reference and by name, and a comparison.
 */
using UnityEngine;

namespace CardGameSystem
{
    [System.Serializable]
    public class GroupMatch
    {
        public GroupMatchType MatchType;
        public EffectGroup GroupType;

        public DeckGroup Group;
        public string GroupName;
        
        public EffectCompare Compare;
    }

}
