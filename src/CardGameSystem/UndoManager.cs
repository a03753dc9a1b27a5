/*
 * Undo records, each carrying a kind and a Block flag. Every subclass builds its payload in ToJson
 * and passes it to the shared envelope, and a static FromJson per subclass rebuilds one from text.
 * The pack entry stores deck ids and a turn direction, the drag entry a card and two deck ids, the
 * block entry two timings, and the user and wait entries only their kind.
 */
using UnityEngine;
using System;

namespace CardGameSystem
{
    [Serializable]
    public class UndoEntry
    {
        [SerializeField]
        public UndoEntryType Type;
        [SerializeField]
        public bool Block;

        public UndoEntry(UndoEntryType type)
        {
            Type = type;
        }

        /// <summary>
        /// The base version returns an empty object without the envelope; every subclass here
        /// overrides it.
        /// </summary>
        public virtual JSON ToJson()
        {
            return new JSON();
        }

        /// <summary>
        /// Wraps a payload as an object with Type as an int, the payload under "Data", and Block.
        /// </summary>
        public JSON ToJson(JSON data)
        {
            return new JSON() { { "Type", (int)Type }, { "Data", data }, { "Block", Block } };
        }
    }

    [Serializable]
    public class UndoBlockEntry : UndoEntry
    {
        public float waitTime;
        public float taskTime;
        public UndoBlockEntry() : base(UndoEntryType.Block)
        {
        }
        public override JSON ToJson()
        {
            JSON json = new JSON();
            json["waitTime"] = waitTime;
            json["taskTime"] = taskTime;
            return ToJson(json);
        }

        /// <summary>
        /// Reads the two timings with the JSON class, while the other entries use JsonUtility.
        /// </summary>
        public static UndoBlockEntry FromJson(string data)
        {
            JSON json = new JSON(data);
            return new UndoBlockEntry { waitTime = json.ToFloat("waitTime"), taskTime = json.ToFloat("taskTime") };
        }

        public override string ToString()
        {
            return "UndoTimerEntry [" + waitTime + "|" + taskTime + "]";
        }
    }

    [Serializable]
    public class UndoUserEntry : UndoEntry
    {
        public UndoUserEntry() : base(UndoEntryType.User)
        {
        }

        /// <summary>
        /// A null string gives a new default entry instead of parsing.
        /// </summary>
        public static UndoUserEntry FromJson(string data)
        {
            return data != null ? JsonUtility.FromJson<UndoUserEntry>(data) : new UndoUserEntry();
        }

        public override JSON ToJson()
        {
            JSON json = new JSON();
            return ToJson(json);
        }

        public override string ToString()
        {
            return "UndoUserEntry";
        }
    }

    [Serializable]
    public class UndoWaitEntry : UndoEntry
    {
        public UndoWaitEntry() : base(UndoEntryType.Wait)
        {
        }

        /// <summary>
        /// A null string gives a new default entry instead of parsing.
        /// </summary>
        public static UndoWaitEntry FromJson(string data)
        {
            return data != null ? JsonUtility.FromJson<UndoWaitEntry>(data) : new UndoWaitEntry();
        }
        public override JSON ToJson()
        {
            JSON json = new JSON();
            return ToJson(json);
        }

        public override string ToString()
        {
            return "UndoWaitEntry";
        }
    }

    public class UndoDragEntry : UndoEntry
    {
        public int cardId;
        public int sourceDeckId;
        public int targetDeckId;

        public UndoDragEntry() : base(UndoEntryType.Drag)
        {
        }

        public override JSON ToJson()
        {
            JSON json = new JSON();
            json["cardId"] = cardId;
            json["sourceDeckId"] = sourceDeckId;
            json["targetDeckId"] = targetDeckId;
            return ToJson(json);
        }

        public static UndoDragEntry FromJson(string data)
        {
            return JsonUtility.FromJson<UndoDragEntry>(data);
        }

        public override string ToString()
        {
            return "UndoDragEntry [" + cardId + "]";
        }
    }

    [Serializable]
    public class UndoPackEntry : UndoEntry
    {
        public int sourceDeckId;
        public int targetDeckId;
        public CardTurnDirection turnDir;

        public UndoPackEntry() : base(UndoEntryType.Pack)
        {
        }

        public override JSON ToJson()
        {
            JSON json = new JSON();
            json["sourceDeckId"] = sourceDeckId;
            json["targetDeckId"] = targetDeckId;
            // Stored as its int value.
            json["turnDir"] = (int)turnDir;
            return ToJson(json);
        }

        public static UndoPackEntry FromJson(string data)
        {
            return JsonUtility.FromJson<UndoPackEntry>(data);
        }

        public override string ToString()
        {
            return "UndoPackEntry [" + sourceDeckId + " -> " + targetDeckId + "]";
        }
    }
}
