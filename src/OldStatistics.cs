/*
 * Reads per-mode statistics from binary .dat files in the app's persistent data folder and copies
 * them into the game data model's statistic values. Load(int) tries the "GameStatisticB" file
 * first and then the "GameStatistic" file. Either file is parsed into the datas dictionary, keyed
 * by mode name, which FindData then queries. Convert walks every game that has no statistics and
 * loads one file per game, taken from the first mode whose "OldStatisticId" parses as an integer.
 * It fills each mode's time, score, money, streak and deal values from the matching record and
 * saves the game's statistics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class OldStatistics
{
	/// <summary>
	/// Maps mode name to its loaded record. Only the private Load fills it and nothing here clears
	/// it, so loading twice into one instance adds to the same dictionary.
	/// </summary>
	Dictionary<string, OldStatisticData> datas = new Dictionary<string, OldStatisticData>();

	public OldStatistics()
	{
	}

	public OldStatisticData FindData(string mode)
	{
		// Returns null rather than throwing when the mode was not in the file or no file has been
		// loaded.
		return datas.ContainsKey(mode) ? datas[mode] : null;
	}

	public string DocumentPath
	{
		get 
		{
			// Drops the last five characters of the persistent data path, then its final path
			// segment, and appends "Documents/" to what is left.
			string path = Application.persistentDataPath.Substring(0, Application.persistentDataPath.Length - 5);
			path = path.Substring(0, path.LastIndexOf('/'));
			return Path.Combine(path, "Documents/"); 
		}
	}

	public string StatisticsPath(string name, int gameId)
	{
		// Name and id are joined directly: name "GameStatisticB" with gameId 7 gives
		// <persistentDataPath>/GameStatisticB7.dat.
		return Path.Combine(Application.persistentDataPath, name + gameId + ".dat");
	}

	string ReadString(BinaryReader reader)
	{
		StringBuilder sb = new StringBuilder();
		byte length = reader.ReadByte();
		byte[] text = reader.ReadBytes(length);
		for (int i = 0; i < length; i++)
		{
			sb.Append((char)text[i]);
		}
		return sb.ToString();
	}

	bool Load(string path, bool newData)
	{
		Debug.Log("OldStatistics.Load() - " + path);

		try
		{
			using (Stream fileStream = File.OpenRead(path))
			{
				using (var reader = new BinaryReader(fileStream))
				{
					int modes = reader.ReadInt32();
					Debug.Log("OldStatistics.Load() - modes: " + modes);

					for (int i = 0; i < modes; i++)
					{
						string modeName = ReadString(reader);
						Debug.Log("OldStatistics.Load() - modeName: " + modeName);
						OldStatisticData k = newData ? OldStatisticData.LoadB(reader) : OldStatisticData.Load(reader);
						k.DebugInfo();
						// A record with an empty name is still read, so the stream stays in
						// position, but it is not stored.
						if (!string.IsNullOrEmpty(modeName) && k != null)
						{
							datas.Add(modeName, k);
						}
					}
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			Debug.Log("OldStatistics.Load() - failed for reason: " + ex.Message);
			return false;
		}
	}

	public bool Load(int gameId)
	{
		Debug.Log("OldStatistics.Load() - gameId: " + gameId);

		string path = StatisticsPath("GameStatisticB", gameId);
		if (File.Exists(path))
		{
			Debug.Log("OldStatistics path: " + path + " exists");
			if (Load(path, true))
			{
				return true;
			}
		}

		path = StatisticsPath("GameStatistic", gameId);
		if (File.Exists(path))
		{
			Debug.Log("OldStatistics path: " + path + " exists");
			if (Load(path, false))
			{
				return true;
			}
		}
		return false;
	}

	public static string Version
	{
		get { return PlayerPrefs.GetString("OldStatistic", string.Empty); }
		set { PlayerPrefs.SetString("OldStatistic", value); }
	}

	public static void Convert()
	{
		Version = String.Empty;
		if (Version != Application.version)
		{
			Version = Application.version;

			foreach (var game in CyveTix.Game.Data.GameSystem.System.Games)
			{
				bool has = game.HasStatistics();
				if (!has)
				{
					// One OldStatistics is created per game, lazily, from the first mode with a
					// parsable id. Later modes of the same game read from that same load even if
					// their id differs.
					OldStatistics oldStatistics = null;
					foreach (var mode in game.Modes)
					{
						if (mode.HasKey("OldStatisticId") && mode.HasKey("OldStatisticMode"))
						{
							string id = mode["OldStatisticId"];
							string modeName = mode["OldStatisticMode"];
							int nid = 0;
							if (int.TryParse(id, out nid))
							{
								if (oldStatistics == null)
								{
									oldStatistics = new OldStatistics();
									// The load result is ignored: with no file the dictionary
									// stays empty and every FindData below returns null.
									oldStatistics.Load(nid);
								}

								OldStatisticData data = oldStatistics.FindData(modeName);
								if (data != null)
								{
									Debug.Log("OldStatistics.Convert() - id: " + nid + " mode: " +  modeName);

									var values = mode.GetStatisticsValueData("Mode_Time");
									if (values != null)
									{
										// The four slots receive last, last, best and worst in
										// that order. Each such block assumes the value data holds
										// at least four entries.
										values.Values[0] = data.lastTime;
										values.Values[1] = data.lastTime;
										values.Values[2] = data.bestTime;
										values.Values[3] = data.worstTime;
										Debug.Log("Mode time: " + values);
									}

									values = mode.GetStatisticsValueData("Mode_Score");
									if (values != null)
									{
										values.Values[0] = data.lastScores;
										values.Values[1] = data.lastScores;
										values.Values[2] = data.bestScores;
										values.Values[3] = data.worstScores;
										Debug.Log("Mode score: " + values);
									}

									values = mode.GetStatisticsValueData("Mode_TotalTime");
									if (values != null)
									{
										values.Values[0] = data.totalTime;
										Debug.Log("Mode Total Time: " + values);
									}

									values = mode.GetStatisticsValueData("Mode_TotalScore");
									if (values != null)
									{
										values.Values[0] = data.totalScores;
										Debug.Log("Mode Total Score: " + values);
									}

									values = mode.GetStatisticsValueData("Mode_MoneyEarned");
									if (values != null)
									{
										values.Values[0] = data.moneyEarned;
										Debug.Log("Money Earned: " + values);
									}

									values = mode.GetStatisticsValueData("Mode_MoneyUsed");
									if (values != null)
									{
										values.Values[0] = data.moneySpend;
										Debug.Log("Money used: " + values);
									}

									values = mode.GetStatisticsValueData("Mode_WinStreak");
									if (values != null)
									{
										values.Values[0] = data.winStreak;
										values.Values[1] = data.winStreak;
										values.Values[2] = data.bestWinStreak;
										// Slot 3 is set to zero rather than copied from the
										// record.
										values.Values[3] = 0;
										Debug.Log("Mode Win Streak: " + values);
									}

									values = mode.GetStatisticsValueData("Mode_DealsPlayed");
									if (values != null)
									{
										values.Values[0] = data.gamesPlayed;
										Debug.Log("Deals played: " + values);
									}

									values = mode.GetStatisticsValueData("Mode_DealsSolved");
									if (values != null)
									{
										values.Values[0] = data.gamesWon;
										Debug.Log("Deals solved: " + values);
									}
								}
							}
						}
					}
					// Runs for every game that had no statistics, even when no mode matched an old
					// record.
					game.SaveStatistics();
				}
			}		
		}
	}
}
