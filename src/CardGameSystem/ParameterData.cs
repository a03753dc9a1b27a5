/*
 * Serializable key and integer pair that ToJson writes as a JSON object with Key and Value.
 */
using System;
using UnityEngine;

namespace CardGameSystem {
    [Serializable]
    public class ParameterData {
        public string Key = string.Empty;
        public int Value;

        public JSON ToJson() {
            var json = new JSON();
            json["Key"] = Key;
            json["Value"] = Value;

            return json;
        }
    }
}
