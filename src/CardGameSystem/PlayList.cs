/*
 * Holds an ordered list of undo entries and converts it to and from JSON. ToJson writes each
 * entry's own JSON into an array under the "playlist" key. FromJson reads that array back, picks
 * the entry type from each element's integer Type, and passes its Data to that type's FromJson. It
 * then appends the results in array order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JSONObject = System.Collections.Generic.Dictionary<string, object>;
using JSONArray = System.Collections.Generic.List<object>;

namespace CardGameSystem
{
    /// <summary>
    /// PlayList
    /// </summary>
    public class PlayList
    {
        [SerializeField]
        public List<UndoEntry> playlist = new List<UndoEntry>();

        public PlayList() { }

        public void Clear()
        {
            playlist.Clear();
        }

        public int Count { get { return playlist.Count; } }

        public void CreateFromUndos(List<UndoEntry> undos)
        {
            playlist.Clear();
            foreach (var u in undos)
            {
            }
        }
        public static PlayList FromJson(JSON json)
        {
            // Each array element is expected to carry a Type integer and a Data object.
            JSON[] jentries = json.ToArray<JSON>("playlist");

            PlayList list = new PlayList();
            for (int i = 0; i < jentries.Length; i++)
            {
                JSON entry = jentries[i];
                UndoEntryType type = (UndoEntryType)entry.ToInt("Type");
                JSON data = entry.ToJSON("Data");
                // A Type value not among these cases is skipped, so the result can be shorter than
                // the array.
                switch (type)
                {
                    case UndoEntryType.Move: list.Add(UndoMoveEntry.FromJson(data.serialized)); break;
                    case UndoEntryType.Score: list.Add(UndoScoreEntry.FromJson(data.serialized)); break;
                    case UndoEntryType.Turn: list.Add(UndoTurnEntry.FromJson(data.serialized)); break;
                    case UndoEntryType.User: list.Add(UndoUserEntry.FromJson(data.serialized)); break;
                    case UndoEntryType.Drag: list.Add(UndoDragEntry.FromJson(data.serialized)); break;
                    case UndoEntryType.Pack: list.Add(UndoPackEntry.FromJson(data.serialized)); break;
                }
            }
            return list;
        }



        public JSON ToJson()
        {
            JSON j = new JSON();
            List<JSON> pl = new List<JSON>();
            for (int i = 0; i < playlist.Count; i++)
            {
                pl.Add(playlist[i].ToJson());
            }
            // Stored as a list of entry JSON objects, the same shape FromJson reads back.
            j["playlist"] = pl;
            return j;
        }

        public void Add(UndoEntry entry)
        {
            playlist.Add(entry);
        }
    }
}
