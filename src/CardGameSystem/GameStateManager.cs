/*
 * Keeps the state of the card game in progress in one shared instance, created on first access:
 * mode, score, moves, undo count, elapsed time, seed, named integer parameters and undo history.
 * It saves that state to single-line JSON files and loads it back. Saving passes SaveGameAction to
 * FileManager.SaveFile, and SaveGameAction writes ToJsonString. Loading passes LoadGameAction to
 * FileManager.LoadFile, which feeds the first line to FromJsonString and then raises OnGameLoaded.
 * File names come from the active mode id, with an optional numbered slot, and one fixed file
 * holds the challenge game. Loading a slot saved under another mode takes two steps:
 * LoadGame(slot) records the slot and switches scene, and LoadGameFromSlot finishes the load once
 * it is called in the new scene.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using RSG;

using CyveTix.Service;
using CyveTix.Game.Data;
using CyveTix.Game.UI;
using EldeTo.Economy;
using EldeTo.Purchasing;

namespace CardGameSystem
{
  /// <summary>
  /// Class GameStateManager.
  /// @brief Manager class for the currently played game. Holds scores, moves, time and undo data
  /// and saves and loads the game state.
  /// </summary>	
  public class GameStateManager
  {
    // GameStateManager singleton instance variable
    private static GameStateManager instance = null;

    /// <summary>
    /// Fixed name of the single challenge save file, used by the challenge save, load, existence
    /// check, id lookup and delete methods.
    /// </summary>
    public const string ChallengeGameFilename = "ChallengeGame.txt";

    // Instance function to return singleton instance
    public static GameStateManager Instance
    {
      get
      {
        // Created on first access; every caller then shares this one instance and all its state.
        if(instance == null)
        {
          instance = new GameStateManager();
        }
        return instance;
      }
    }

    // Current game settings
    private GameMode settings = null;
    public GameMode Mode
    {
      get
      {
        // Looked up from GameId on first read and cached. Reset clears the cache so the next read
        // follows a new GameId, and a null result is looked up again on the next read.
        if (settings == null)
          settings = GameSystem.GetModeWithId(GameId);
        return settings;
      }
    }

    // Current game scores
    private int scores = 0;
    public int Scores
    {
      get
      {
        return scores;
      }
      set
      {
        // Scores can't go below zero
        scores = value;
        if (value < 0)
           scores = 0;
      }
    }

    public int UndoScore { get; set; }

    public int TotalScore
    {
      get
      {
        // TimeBonus is recomputed from the current GameTime on every read, so this total changes
        // as the game runs.
        return Scores + TimeBonus;
      }
    }

    // Did user win the game
    public bool IsWin { get; private set; }

    public int TimeBonus
    {
      get
      {
        // BonusPoints is divided by the elapsed whole seconds, with 30 seconds as the floor. With
        // 6000 bonus points, a 120-second game yields 50, and any game of 30 seconds or less
        // yields 200. Integer division rounds down, and a mode without the key gives 0.
        int bonus = Mode.HasKey("BonusPoints") ? Mode.ToInt("BonusPoints") : 0;
        return bonus / Mathf.Max(30, (int) GameTime.TotalSeconds);
      }
    }

    public string GameId = string.Empty;
    /// <summary>
    /// -1 marks no seed; Reset restores this value.
    /// </summary>
    public int Seed = -1;
    public TimeSpan GameTime = TimeSpan.Zero;
    /// <summary>
    /// Saved as dd-MM-yyyy, so the time of day does not survive a save and load.
    /// </summary>
    public DateTime Date;
    public bool Challenge;
    public int MoveCount;
    public int UndoCount;

    /// <summary>
    /// Undo history. FromJsonString replaces it with a new list, and it is saved under UndoData.
    /// </summary>
    private UndoList UndoList = new UndoList();

    /// <summary>
    /// Named integer values saved with the game. Keys are compared by exact string equality, and if
    /// a key appears twice the first entry wins.
    /// </summary>
    public List<ParameterData> Parameters = new List<ParameterData>();

    /// <summary>
    /// Holds the message of the last caught load exception, or the invalid-slot message; a
    /// successful load does not clear it.
    /// </summary>
    public string ErrorMessage = null;

    /// <summary>
    /// Slot saves listed by GetSaveGames, oldest first, and kept in step by SaveGame(slot) and
    /// DeleteGame. GetSlotInfo, LoadGame(slot) and DeleteGame see only the slots listed here.
    /// </summary>
    public List<SaveGameInfo> saveGames = new List<SaveGameInfo>();

    /// <summary>
    /// Slot waiting to be loaded after a scene change; -1 means none.
    /// </summary>
    private int SlotNeedToLoad = -1;

    public event OnGameLoaded OnGameLoaded;

    private void CallGameLoaded()
    {
      if (OnGameLoaded != null)
        OnGameLoaded();
    }

    public event OnGameSaved OnGameSaved;

    private void CallGameSaved()
    {
      if (OnGameSaved != null)
        OnGameSaved();
    }

    public byte[] Slots
    {
      get
      {
        // The slot bytes are kept in PlayerPrefs as a hex string, two characters per byte. Each
        // read returns a new array, so changing its bytes has no effect until the array is
        // assigned back through the setter.
        return ToHexBytes(PlayerPrefs.GetString("GSManagerSlots", "00000000000000"));
      }
      set
      {
        PlayerPrefs.SetString("GSManagerSlots", ToHexString(value));
      }
    }

    /// <summary> 
    /// Creates a hex string from a byte array. This method is a replacement for C#'s BitConverter.ToString() method 
    /// </summary> 
    /// <param name="hex">Byte array representing a hexadecimal number</param> 
    /// <returns>Hex representation of the byte array</returns> 
    public static string ToHexString(byte[] hex)
    {
      if (hex == null) return null;
      if (hex.Length == 0) return string.Empty;

      var s = new StringBuilder();
      foreach (byte b in hex)
      {
        // Lower-case, zero-padded pairs: the bytes {10, 255} become "0aff".
        s.Append(b.ToString("x2"));
      }
      return s.ToString();
    }

    /// <summary> 
    /// Converts a hex string to a byte array 
    /// </summary> 
    /// <param name="hex">Hex representation of the byte array</param> 
    /// <returns>Returns a byte array. If a null string is passed, a null value is returned. 
    /// If an empty string is passed, an empty array is returned. 
    /// </returns> 
    public static byte[] ToHexBytes(string hex)
    {
      if (hex == null) return null;
      if (hex.Length == 0) return new byte[0];

      // Half the length, rounded down, so an odd trailing character is ignored. A pair that is not
      // hex makes Convert.ToByte throw.
      int length = (hex.Length / 2);
      byte[] hexnum = new byte[length];
      for (int i = 0; i < length; i++)
      {
        hexnum[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
      }
      return hexnum;
    }


    public void ReportWin()
    {
      IsWin = true;

      if (Challenge)
      {
        // The date starts as now but is passed on only when SeedToDateTime succeeds. A challenge
        // win whose seed does not convert is therefore not reported.
        DateTime date = DateTime.Now;
        if (GameUtil.SeedToDateTime(Seed, out date))
          EldeTo.ChallengeManager.Instance.Complete(date);
      }
    }
    public void ReportLost()
    {
      IsWin = false;
    }

    public void Reset()
    {
      // Clears the cached mode and the per-game counters. GameId, Parameters, IsWin and UndoScore
      // keep their values.
      settings = null;
      Scores = 0;
      MoveCount = 0;
      UndoCount = 0;
      GameTime = TimeSpan.Zero;
      Seed = -1;
      Challenge = false;
      Date = DateTime.Now;
      UndoList.Clear();
    }

    public void SetupScores()
    {
      // Start points come from the mode; if no mode resolves, Scores stays as it was.
      if (Mode != null)
        Scores = Mode.ToInt("StartPoints");
    }

    public bool HasUndos
    {
      get { return UndoList.Count > 0; }
    }

    public void GetSaveGames(string modeId = null)
    {
      try
      {
        // The pattern also matches the slotless save of each mode. SolveSlot returns -1 for that
        // file, so it is skipped and left on disk.
        string[] files = FileManager.GetFiles("SaveGame*.txt");

        saveGames.Clear();
        foreach (string file in files)
        {
          int slot = SolveSlot(file);
          if (slot == -1)
            continue;

          // For a slot file such as SaveGame_My_Mode_3.txt, the middle parts are joined back
          // together, giving My_Mode.
          string id = SolveGame(file);
          if (GameSystem.HasModeWithId(id))
          {
            if (modeId == null || string.Equals(modeId, id))
            {
              saveGames.Add(new SaveGameInfo()
              {
                FilePath = file,
                DateTime = System.IO.File.GetCreationTime(file),
                Slot = slot,
                GameId = id
              });
              continue;
            }
            continue;
          }
          // Slot files for unknown modes are deleted; files of other known modes are skipped.
          FileManager.DeleteFile(file);
        }

        // Sorted by ascending creation time, so the oldest save comes first.
        saveGames.Sort(new Comparison<SaveGameInfo>(SortByDateTime));
      }
      catch
      {
        Debug.Log("Can't read list of saved games.");
      }
    }

    public int SaveGameCount
    {
      get { return saveGames.Count; }
    }

    public SaveGameInfo GetSlotInfo(int slot)
    {
      foreach (SaveGameInfo info in saveGames)
      {
        if (slot == info.Slot)
        {
          return info;
        }
      }

      return null;
    }

    private int StringToInt(string value)
    {
      // Returns -1 for anything int.TryParse rejects, and callers treat -1 as no slot.
      int res = -1;
      if (int.TryParse(value, out res))
          return res;
      return -1;
    }

    private int SolveSlot(string name)
    {
      string fileName = System.IO.Path.GetFileNameWithoutExtension(name);
      string[] parts = fileName.Split(new char[] { '_' });
      // Takes the last underscore-separated part of the bare file name, so SaveGame_My_Mode_3.txt
      // gives 3.
      return parts != null && parts.Length > 0 ? StringToInt(parts[parts.Length - 1]) : 0;
    }

    private string SolveGame(string name)
    {
      string fileName = System.IO.Path.GetFileNameWithoutExtension(name);
      string[] parts = fileName.Split(new char[] { '_' });
      string result = string.Empty;
      // Joins every part between the first and the last with underscores. A name with fewer than
      // three parts yields an empty id.
      for(int i = 1; i < parts.Length - 1; i++)
      {
        result += parts[i];
        if (i + 1 < parts.Length - 1)
          result += "_";
      }
      return result;
    }

    private string CreateFileName(string game, int slot)
    {
      // Name of a slot save. The overload below names the single slotless save of a mode.
      return "SaveGame_" + game + "_" + slot + ".txt";
    }

    private string CreateFileName(string game)
    {
      return "SaveGame_" + game + ".txt";
    }

    private string CreateChallengeFileName(string game)
    {
      return "SaveChallengeGame_" + game + ".txt";
    }

    private int SortByDateTime(SaveGameInfo a, SaveGameInfo b)
    {
      if (a.DateTime < b.DateTime)
        return -1;
      if (a.DateTime > b.DateTime)
        return 1;
      return 0;
    }

    // Load game action
    public void LoadGameAction(System.IO.Stream stream)
    {
      using (System.IO.StreamReader file = new System.IO.StreamReader(stream))
      {
        // Reads only the first line, matching the single WriteLine in SaveGameAction.
        string jsonString = file.ReadLine();
        FromJsonString(jsonString);
      }

      // Raised after the reader is disposed and the loaded state has been applied.
      CallGameLoaded();
    }

    /// <summary>
    /// Load game from the given save slot and convert it to Game data
    /// </summary>
    public bool LoadGame(int slot)
    {
      try
      {
        SaveGameInfo info = GetSlotInfo(slot);
        if (info != null)
        {
          // A non-null setup means a card game scene is active. Its cards are destroyed and the
          // dealer cards recreated before the saved mode is compared.
          if (CardGameSetup.Setup != null)
          {
            DeckManager.DestroyCards();

            DeckManager.CreateDealerCards();

            // If the mode matches, the file loads at once. Otherwise the slot is remembered, the
            // saved mode's scene is loaded, and this method returns false; LoadGameFromSlot then
            // completes the load.
            if (CardGameSetup.Setup.GameModeId == info.GameId)
            {
              // Reset clears the cached mode, so Mode is looked up again for the GameId the file
              // supplies.
              this.Reset();
              FileManager.LoadFile(info.FilePath, LoadGameAction);
              return true;
            }
            else
            {
              SlotNeedToLoad = slot;
              GameMode mode = GameSystem.GetModeWithId(info.GameId);
              if (mode != null && mode.HasKey("Scene"))
                UIScene.LoadScene(mode["Scene"]);
            }
          }
          else
          {
            SlotNeedToLoad = slot;
            GameMode mode = GameSystem.GetModeWithId(info.GameId);
            if (mode != null && mode.HasKey("Scene"))
              UIScene.LoadScene(mode["Scene"]);
          }
        }
        else
        {
          Debug.Log("SaveGameInfo slot was empty!");
        }
        return false;
      }
      catch (Exception ex)
      {
        // Failures are recorded in ErrorMessage and reported as false rather than thrown.
        ErrorMessage = ex.Message;
        Debug.Log("Error when loading save game slot: " + ex.Message);
      }
      return false;
    }

    public bool NeedLoadSlot
    {
      get { return SlotNeedToLoad != -1; }
    }

    public bool LoadGameFromSlot()
    {
      Debug.Log("GameStateManager.LoadGameFromSlot() - " + SlotNeedToLoad.ToString());
      try
      {
        // Returns true and clears the pending slot even when the slot is no longer in saveGames
        // and nothing was loaded.
        if (SlotNeedToLoad != -1)
        {
          SaveGameInfo info = GetSlotInfo(SlotNeedToLoad);
          if (info != null)
          {
            this.Reset();
            FileManager.LoadFile(info.FilePath, LoadGameAction);
          }
          SlotNeedToLoad = -1;
          return true;
        }
        else
        {
          ErrorMessage = "Invalid slot selected!";
        }

        return false;
      }
      catch (Exception ex)
      {
        ErrorMessage = ex.Message;
        Debug.Log("Load game from slot failed for reason: " + ex.Message);
        return false;
      }

    }

    /// <summary>
    /// Load game file of the current game mode and convert it to Game data
    /// </summary>
    public bool LoadGame()
    {
      Debug.Log("GameStateManager.LoadGame() - " + CardGameSetup.Setup.GameModeId);
      try
      {
        // Loads the slotless save of the active mode, for example SaveGame_My_Mode.txt.
        string filename = CreateFileName(CardGameSetup.Setup.GameModeId);

        this.Reset();
        FileManager.LoadFile(filename, LoadGameAction);
        return true;
      }
      catch (Exception ex)
      {
        ErrorMessage = ex.Message;
        Debug.Log("Loading game failed for reason: " + ex.Message);
        return false;
      }
    }

    public bool LoadChallengeGame()
    {
      try
      {
        this.Reset();
        // Uses the fixed challenge file, whatever the active mode is.
        FileManager.LoadFile(ChallengeGameFilename, LoadGameAction);
        return true;
      }
      catch (Exception ex)
      {
        ErrorMessage = ex.Message;
        Debug.Log("Loading game failed for reason: " + ex.Message);
        return false;
      }
    }

    // Save game action
    public void SaveGameAction(System.IO.Stream stream)
    {
      using (System.IO.StreamWriter file = new System.IO.StreamWriter(stream))
      {
        // Writes one JSON document on one line, the format that LoadGameAction and
        // GetSavedChallengeGameId read back.
        file.WriteLine(ToJsonString());
      }

      CallGameSaved();
    }

    /// <summary>
    /// Does user have saved game 
    /// </summary>
    public bool HasSavedGame()
    {
      // Checks only the slotless save of the active mode; slot saves are not considered.
      string filename = CreateFileName(CardGameSetup.Setup.GameModeId);
      return FileManager.FileExists(filename);
    }

    public bool HasSavedGame(string gameId)
    {
      string filename = CreateFileName(gameId);
      return FileManager.FileExists(filename);
    }

    public bool HasSavedChallengeGame()
    {
      return FileManager.FileExists(ChallengeGameFilename);
    }

    public SaveGameData GetSaveGameData(string gameId = null)
    {
      // A null or empty id selects the challenge file instead of a mode save.
      string data = string.IsNullOrEmpty(gameId) ?
        FileManager.LoadString(ChallengeGameFilename) :
        FileManager.LoadString(CreateFileName(gameId));

      JSON json = new JSON(data);

      // A date that fails to parse is left at DateTime.MinValue, and a missing date is set to now.
      DateTime date = DateTime.MinValue;
      string dateString = json.ToString("Date");
      if(!string.IsNullOrEmpty(dateString))
        DateTime.TryParseExact(dateString, "dd-MM-yyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date);
      else
        date = DateTime.Now;

      // Each field falls back to a default when absent, and the default Seed here is 0, not the -1
      // that Reset uses. The manager's own state is not changed.
      return new SaveGameData()
      {
        Scores = json.HasField("Scores") ? json.ToInt("Scores") : 0,
        MoveCount = json.HasField("MoveCount") ? json.ToInt("MoveCount") : 0,
        UndoCount = json.HasField("UndoCount") ? json.ToInt("UndoCount") : 0,
        GameTime = json.HasField("GameTime") ? TimeSpan.FromTicks(json.ToLong("GameTime")) : TimeSpan.Zero,
        GameId = json.HasField("GameId") ? json.ToString("GameId") : string.Empty,
        Seed = json.HasField("Seed") ? json.ToInt("Seed") : 0,
        Challenge = json.HasField("Challenge") ? json.ToBoolean("Challenge") : false,
        Date = date
      };
    }

    public void DeleteSavedChallengeGame(bool report = false)
    {
      // With report set, the challenge save is loaded first, which raises OnGameLoaded and
      // restores its decks. The state is then reset and the file removed.
      if (report)
      {
        LoadChallengeGame();

        Reset();
      }

      // Delete saved game
      FileManager.DeleteFile(ChallengeGameFilename);
    }

    public string GetSavedChallengeGameId()
    {
      string jsonString = string.Empty;
      using (var stream = FileManager.OpenFile(ChallengeGameFilename))
      using (System.IO.StreamReader file = new System.IO.StreamReader(stream))
      {
        // Reads only the first line, without changing the manager's state.
        jsonString = file.ReadLine();
      }

      if (!string.IsNullOrEmpty(jsonString))
      {
        JSON data = new JSON(jsonString);
        return data.HasField("GameId") ? data.ToString("GameId") : null;
      }

      return null;
    }

    /// <summary>
    /// Save current game to file
    /// </summary>
    public void SaveGame()
    {
      string filename = CreateFileName(CardGameSetup.Setup.GameModeId);
      FileManager.SaveFile(filename, SaveGameAction);
    }

    /// <summary>
    /// Save current challenge game to file
    /// </summary>
    public void SaveChallengeGame()
    {
      FileManager.SaveFile(ChallengeGameFilename, SaveGameAction);
    }

    public void DeleteSaveGame()
    {
      string filename = CreateFileName(CardGameSetup.Setup.GameModeId);
      FileManager.DeleteFile(filename);
    }

    public SaveGameInfo CreateSaveGameInfo(int slot)
    {
      // Describes the active mode's slot file without writing it or adding it to saveGames. The
      // slot and id are parsed back from the generated name.
      string filename = CreateFileName(CardGameSetup.Setup.GameModeId, slot);
      SaveGameInfo info = new SaveGameInfo()
      {
        FilePath = FileManager.FilePath(filename),
        DateTime = System.IO.File.GetCreationTime(FileManager.FilePath(filename)),
        Slot = SolveSlot(filename),
        GameId = SolveGame(filename)
      };

      return info;
    }
    
    // Method to save current game to defined slot number if slot already contains save game it is overwritten
    public SaveGameInfo SaveGame(int slot)
    {
      // Removes any listed save in this slot, with its snapshot, so saveGames keeps one entry per
      // slot.
      DeleteGame(slot);

      // Create filename by using slot number in filename
      string filename = CreateFileName(CardGameSetup.Setup.GameModeId, slot);

      FileManager.SaveFile(filename, SaveGameAction);

      SaveGameInfo info = new SaveGameInfo()
      {
        FilePath = FileManager.FilePath(filename),
        DateTime = System.IO.File.GetCreationTime(FileManager.FilePath(filename)),
        Slot = SolveSlot(filename),
        GameId = SolveGame(filename)
      };
      // Appended at the end; only GetSaveGames sorts the list again.
      saveGames.Add(info);

      return info;
    }

    // Delete game from specific slot
    public void DeleteGame(int slot)
    {
      // Remove the slot's item from saveGames list
      SaveGameInfo info = GetSlotInfo(slot);
      // Only slots present in saveGames are deleted, so a file that GetSaveGames has not listed
      // stays on disk.
      if (info != null)
      {        
        if(FileManager.FileExists(info.FilePath))
          FileManager.DeleteFile(info.FilePath);

        // The snapshot path is built from the slot number alone, not the mode id.
        string snapshotName = Application.persistentDataPath + "/snapshot_" + slot + ".png";
        if (FileManager.FileExists(snapshotName))
          FileManager.DeleteFile(snapshotName);
        saveGames.Remove(info);
      }
    }

    private ParameterData FindParameter(string key)
    {
      foreach (ParameterData data in Parameters)
      {
        if (data.Key == key)
          return data;
      }
      return null;
    }

    public void SetParameters(ParameterData[] data)
    {
      // The list is built from the array, so later Add calls do not write into the caller's array.
      // The ParameterData objects themselves are shared.
      Parameters = new List<ParameterData>(data);
    }

    public void SetParameter(string key, int value)
    {
      ParameterData data = FindParameter(key);
      if (data == null)
      {
        data = new ParameterData() { Key = key, Value = value };
        Parameters.Add(data);
      }
      else
      {
        data.Value = value;
      }
    }

    public int GetParameter(string key, int defaultValue = 0)
    {
      ParameterData data = FindParameter(key);
      return data != null ? data.Value : defaultValue;
    }

    public void AddParameter(string key, int value)
    {
      // A missing key counts as 0, so AddParameter("x", 5) on an empty list stores 5. SubParameter
      // can take a value below zero.
      SetParameter(key, GetParameter(key) + value);
    }

    public void SubParameter(string key, int value)
    {
      SetParameter(key, GetParameter(key) - value);
    }

    // Function to convert Json string data to GameStateManager data
    public void FromJsonString(string jsonString)
    {
      JSON json = new JSON(jsonString);

      GameId = json.ToString("GameId");
      JSON[] decks = json.ToArray<JSON>("Decks");
      // Decks are refilled only while a card game setup exists. The counters below are read in
      // either case.
      if (CardGameSetup.Setup != null)
      {
        foreach (JSON deck in decks)
        {
          int deckIndex = deck.ToInt("Id");
          Deck dealerDeck = DeckManager.GetDeck(deckIndex);

          JSON[] cards = deck.ToArray<JSON>("CardList");
          if (cards != null)
          {
            foreach (JSON cardJson in cards)
            {
              int cardId = cardJson.ToInt("cId");
              CardTurnState state = (CardTurnState)cardJson.ToInt("State");

              // Each saved card id and turn state is passed to DeckManager with the index of the
              // deck it belongs to.
              DeckManager.TakeDealerCardToDeck(cardId, state, deckIndex);
            }
          }
          else
          {
            Debug.Log("Loading null cards to deck " + deckIndex);
          }

          // The deck's shape is reset once all its saved cards are placed, before the deck's own
          // parameters are applied.
          dealerDeck.ResetShape();

          JSON[] parameters = deck.ToArray<JSON>("Parameters");
          // The deck's parameters are replaced only when the array is present; otherwise the deck
          // keeps its current set.
          if (parameters != null)
          {
            List<ParameterData> ps = new List<ParameterData>();
            foreach (JSON parameter in parameters)
            {
              ps.Add(new ParameterData()
              {
                Key = parameter.ToString("Key"),
                Value = parameter.ToInt("Value")
              });
            }
            dealerDeck.SetParameters(ps.ToArray());
          }
        }
      }

      MoveCount = json.ToInt("MoveCount");
      UndoCount = json.ToInt("UndoCount");

      // Goes through the clamping setter, so a negative saved score loads as 0.
      Scores = json.ToInt("Scores");

      GameTime = TimeSpan.FromTicks(json.ToLong("GameTime"));
      Seed = json.ToInt("Seed");
      Challenge = json.ToBoolean("Challenge");

      string dateString = json.ToString("Date");
      if (!string.IsNullOrEmpty(dateString))
        DateTime.TryParseExact(dateString, "dd-MM-yyyy", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out Date);
      else
        Date = DateTime.Now;

      UndoList = UndoList.FromJson(json.ToJSON("UndoData"));

      // Cleared first, so a file without Parameters leaves the list empty instead of keeping the
      // previous game's values.
      Parameters.Clear();
      if (json.HasField("Parameters"))
      {
        JSON[] parameters = json.ToArray<JSON>("Parameters");
        if(parameters != null)
        foreach (JSON parameter in parameters)
        {
          Parameters.Add(new ParameterData()
          {
            Key = parameter.ToString("Key"),
            Value = parameter.ToInt("Value")
          });
        }
      }
    }

    // Function to convert GameStateManager data to Json string
    public string ToJsonString()
    {
      JSON json = new JSON();

      json["GameId"] = GameId;

      Deck[] decks = DeckManager.GetDecks();

      List<JSON> jdecks = new List<JSON>();

      for (int i = 0; i < decks.Length; i++)
      {
        jdecks.Add(decks[i].ToJson());
      }

      json["Decks"] = jdecks;

      json["MoveCount"] = MoveCount;
      json["UndoCount"] = UndoCount;

      json["Scores"] = Scores;

      // Stored as ticks and read back with TimeSpan.FromTicks.
      json["GameTime"] = GameTime.Ticks;
      json["Seed"] = Seed;
      json["Challenge"] = Challenge;
      json["Date"] = Date.ToString("dd-MM-yyyy");

      json["UndoData"] = UndoList.ToJson();

      List<JSON> jparameters = new List<JSON>();
      foreach(ParameterData data in Parameters)
      {
        jparameters.Add(data.ToJson());
      }
      json["Parameters"] = jparameters;

      return json.serialized;
    }

    public void AddUndo(UndoEntry entry)
    {
      UndoList.Add(entry);
    }

    /// <summary>
    /// Undo the last move when no task is running
    /// </summary>
    public void Undo()
    {
      // Skipped while TaskManager reports busy, so an undo cannot start during a running task.
      if (!TaskManager.Instance.IsBusy)
        UndoList.DoUndo();        
    }
  }

}
