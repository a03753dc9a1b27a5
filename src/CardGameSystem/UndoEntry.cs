/*
 * Defines five undo entry kinds: move, turn, move group, deal and score. Each constructor passes
 * its own UndoEntryType tag to the UndoEntry base. Each ToJson writes the entry's fields into a
 * fresh JSON object and returns the result of ToJson(JSON) on it. A static FromJson rebuilds each
 * kind from a string: move, move-group and deal entries read keys through the JSON reader, while
 * turn and score entries use Unity's JsonUtility. A round trip restores a value only if both
 * directions use the same key.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
namespace CardGameSystem
{
	[System.Serializable]
	public class UndoMoveEntry : UndoEntry
	{

		public int cardId = 0;
		public int sourceDeckId = 0;
		public int targetDeckId = 0; 
		public float waitTime = 0;
		public float taskTime = 0; 
		public UndoMoveEntry(): base(UndoEntryType.Move)
		{

		}
		public override JSON ToJson()
		{
			JSON t = new JSON();
			t["cardId"] = cardId;
			t["sourceDeckId"] = sourceDeckId;
			t["targetDeckId"] = targetDeckId;
			t["waitTime"] = waitTime;
			// Keys are written under the same names FromJson reads, so renaming one side breaks
			// restoring that field.
			t["taskTime"] =taskTime;
			return ToJson(t);
		}
		public static UndoMoveEntry FromJson(string data)
		{
			JSON t = new JSON(data);
			return new UndoMoveEntry()
			{ 
				cardId=t.ToInt("cardId"),
				sourceDeckId=t.ToInt("sourceDeckId"),
				targetDeckId=t.ToInt("targetDeckId"),
				waitTime = t.ToFloat("waitTime"),
				taskTime = t.ToFloat("taskTime")
			};	
		}
		public override string ToString()
		{
			// Only the two timings appear here; the card and deck ids are omitted.
			return "UndoMoveEntry [" + waitTime + "|" + taskTime + "]";
		}
	}
	[System.Serializable]
	public class UndoTurnEntry : UndoEntry
	{
		public int cardId = 0;
		public CardTurnState turnState;
		public float waitTime = 0;
		public float taskTime = 0;
		public CardTurnDirection turnDir;
		public UndoTurnEntry() : base(UndoEntryType.Turn)
		{

		}
		public override JSON ToJson()
		{
			JSON t = new JSON();
			t["cardId"] = cardId;
			// Enums are written as their integer values.
			t["turnState"] = (int)turnState;
			t["waitTime"] = waitTime;
			t["taskTime"] = taskTime;
			t["turnDir"] = (int)turnDir;
			return ToJson(t);
		}
		public override string ToString()
		{
			return "UndoTurnEntry [" + cardId + "|" + turnState + "]";
		}
		public static UndoTurnEntry FromJson(string json)
		{
			// JsonUtility fills public fields whose names match the JSON keys, and the keys
			// written in ToJson are spelled exactly like these fields.
			return JsonUtility.FromJson<UndoTurnEntry>(json);
		}
	}
	[System.Serializable]
	public class UndoMoveGroupEntry : UndoEntry
	{
		/// <summary>
		/// Stores a count of cards rather than card ids, unlike UndoMoveEntry.
		/// </summary>
		public int cardCount = 0;
		public int sourceDeckId = 0;
		public int targetDeckId = 0;
		public float waitTime = 0;
		public float taskTime = 0;
		public float interval = 0;
		public UndoMoveGroupEntry(): base(UndoEntryType.MoveGroup)
		{

		}
		public override JSON ToJson()
		{
			JSON t = new JSON();
			t["cardCount"] = cardCount;
			t["sourceDeckId"] = sourceDeckId;
			t["targetDeckId"] = targetDeckId;
			t["waitTime"] = waitTime;
			t["taskTime"] = taskTime;
			t["interval"] = interval; 
			return ToJson(t);
		}
		public static UndoMoveGroupEntry FromJson(string data)
		{
			JSON t = new JSON(data);
			return new UndoMoveGroupEntry()
			{
				cardCount=t.ToInt("cardCount"),
				sourceDeckId=t.ToInt("sourceDeckId"),
				targetDeckId=t.ToInt("targetDeckId"),
				waitTime = t.ToFloat("waitTime"),
				taskTime = t.ToFloat("taskTime"),
				interval = t.ToFloat("interval")
			};
		}
	}
	[System.Serializable]
	public class UndoDealEntry : UndoEntry
	{
		public float waitTime = 0;
		public float taskTime = 0;
		public float interval = 0;
		/// <summary>
		/// Each TaskDealData is serialized by its own ToJson into the "data" array.
		/// </summary>
		public List<TaskDealData> dealData = new List<TaskDealData>();
		public UndoDealEntry():base(UndoEntryType.Deal)
		{

		}
		public override JSON ToJson()
		{
			JSON t = new JSON();
			t["waitTime"] = waitTime;
			t["taskTime"] = taskTime;
			t["interval"] = interval;
			t["data"] = DataToJson();
			return ToJson(t);
		}
		public JSON[] DataToJson()
		{
			List<JSON> jsons = new List<JSON>();
			foreach(TaskDealData data in dealData)
			{
				jsons.Add(data.ToJson());
			}
			return jsons.ToArray();
		}
		/// <summary>
		/// Keeps the input order. FromJson calls this only when the "data" key exists; a null array
		/// would throw in the foreach.
		/// </summary>
		public static TaskDealData[] DataFromJson(JSON[] jsons)
		{
			List<TaskDealData> t = new List<TaskDealData>();
			foreach (JSON datas in jsons)
			{
				t.Add(TaskDealData.FromJson(datas));
			}
			return t.ToArray();
		}
		public static UndoDealEntry FromJson(string data)
		{
			JSON t = new JSON(data);
			return new UndoDealEntry()
			{
				waitTime = t.HasField("waitTime") ? t.ToFloat("waitTime") : 0,
				taskTime = t.HasField("taskTime") ? t.ToFloat("taskTime"): 0.5f,
				interval = t.HasField("interval") ? t.ToFloat("interval"): 0.2f,
				dealData = t.HasField("data") ? new List<TaskDealData>(DataFromJson(t.ToArray<JSON>("data"))) : new List<TaskDealData>()
			};
		}
		public override string ToString()
		{
			return "UndoDealEntry [" + waitTime + "|" + taskTime + "]";
		}
	}
	public class UndoScoreEntry : UndoEntry
    {

		/// <summary>
		/// The field name matches the "Score" key, which JsonUtility relies on in FromJson.
		/// </summary>
		public int Score = 0;

		public UndoScoreEntry() : base(UndoEntryType.Score)
        {
        }

		public override JSON ToJson()
		{
			JSON json = new JSON();
			json["Score"] = Score;
			return ToJson(json);
		}
		public override string ToString()
		{
			return "UndoScoreEntry [" + Score + "]";
		}
		public static UndoScoreEntry FromJson(string json)
		{
			return JsonUtility.FromJson<UndoScoreEntry>(json);
		}
	}
}
