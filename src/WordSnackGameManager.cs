/*
 * Runs a word puzzle level. It reads the level list from a JSON text asset, places each level's
 * words in the child word slots sorted by length, and builds the letter wheel from the longest
 * word. Guesses arrive through CheckWord and hints through GiveAHint, paid in coins or through a
 * rewarded ad or coin purchase. Solving every slot advances the saved level after a short delay,
 * and players without the Premium item are stopped at level index 15 with an upgrade prompt.
 * Update keeps the shared game state's play time and score in step with the money balance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CardGameSystem;

public class WordSnackGameManager : MonoBehaviour
{
	/// <summary>
	/// Only Play accepts guesses. WaitLevel covers the gap between levels, Pause is set while the
	/// purchase dialog is open, and None while the premium prompt waits.
	/// </summary>
	public enum State : int
	{
		None,
		WaitLevel,
		Play,
		Pause
	}

	private State state;
	public State GameState { get { return state; } }

	/// <summary>
	/// Zero-based and saved in PlayerPrefs, so progress survives restarts; the label shows it plus
	/// one.
	/// </summary>
	public int CurrentLevel
	{
		get { return PlayerPrefs.GetInt("WordsGuessLevel", 0); }
		set { PlayerPrefs.SetInt("WordsGuessLevel", value); }
	}

	/// <summary>
	/// Number of slots solved in the current level; the level ends when this equals wordList.Count,
	/// and LoadLevels resets it.
	/// </summary>
	int solvedWords;

	/// <summary>
	/// mediatorReward records whether a reward arrived for the ad being shown; mediatorEvents
	/// tracks whether the ad handlers are subscribed, so they are added and removed only once.
	/// </summary>
	bool mediatorReward;
	bool mediatorEvents;

	public TextMeshProUGUI textLevel;

	public TextEffect effectText;

	public List<string> puzzleList = new List<string>();
	public List<BigLetter> letterList = new List<BigLetter>();
	public List<WordSlot> wordList = new List<WordSlot>();

	/// <summary>
	/// Filled in Start from all child slots, inactive ones included. A level's i-th shortest word
	/// goes into slot i, so a level cannot have more words than there are slots.
	/// </summary>
	public WordSlot[] wordSlots;

	public BigLetter letterPrefab;
	public WordWheel wordWheel;

	public WordInfoPanel wordInfoPanel;

	public GameObject gamePanel;

	public Vector3 circlePosition;
	public Vector2 circleScale;

	public float circleRadius;

	public AudioClip[] sounds;

	public float wordRow;

	public int hintPrice = 1;

	public TextAsset levelAsset;

	/// <summary>
	/// Parsed level array, cached on the first load and reused afterwards.
	/// </summary>
	JSON[] wordLevels;

	public static WordSnackGameManager Instance { get; private set; }

	public string GameModeId;

	int SortByLength(string a, string b)
	{
		if (a.Length < b.Length) return -1;
		if (a.Length > b.Length) return 1;
		return 0;
	}

	void OnDestroy()
	{
		// Unsubscribes from the static ad mediator so its events no longer call into this
		// destroyed manager.
		RemoveMediatorEvents();
	}

	void Start()
	{
		Instance = this;

        textLevel.text = I2.Loc.ScriptLocalization.LEVEL + " " + (CurrentLevel + 1).ToString();

		GameStateManager.Instance.GameId = GameModeId;
		GameStateManager.Instance.Reset();

		GameStateManager.Instance.Scores = MoneyManager.Instance.Money;
		GameStateManager.Instance.GameTime = System.TimeSpan.Zero;
		
		wordSlots = GetComponentsInChildren<WordSlot>(true);

		for (int i = 0; i < wordSlots.Length; i++)
		{
			wordSlots[i].Init();
		}
		LoadNextLevel();
	}

	void LoadLevel()
	{
		DeleteWordSlots();

		LoadLevels(levelAsset.text, CurrentLevel);
		state = State.Play;
	}

	public void ShowInfo(string text)
	{
		wordInfoPanel.Show(text);
	}

	public void LoadNextLevel()
	{
		if (EldeTo.Economy.EconomyService.IsItemOwned("Premium"))
		{
			LoadLevel();
		}
		else
		{
			// Without Premium, only indices 0 to 14 can be played. At 15, guesses stop being
			// accepted and an upgrade is offered, and the level loads only if the purchase
			// succeeds.
			if (CurrentLevel < 15)
			{
				LoadLevel();
			}
			else
			{
				state = State.None;

				ChooseBox.Show(I2.Loc.ScriptLocalization.PLAY_MORE, 
					new string[] {I2.Loc.ScriptLocalization.BECOME_PREMIUM, I2.Loc.ScriptLocalization.CANCEL}, (selected) =>
				{
					if (selected == 0)
					{
						GameSettings.PremiumUser((success) =>
						{
							if (success)
							{
								LoadLevel();
							}
						});
					}
				});
			}
		}
	}

	public void Report()
	{
		LevelReporter.Solved = CurrentLevel;
		CyveTix.Game.Data.GameStatisticsReporter.Report();

	}

	public void LoadLevels(string jsonString, int index)
	{
        textLevel.text = I2.Loc.ScriptLocalization.LEVEL + " " + (index + 1).ToString();
		solvedWords = 0;
		puzzleList.Clear();

		JSON jsonObject = new JSON(jsonString);

		if(jsonObject.HasField("levels"))
		{
			// The level array is parsed only on the first call; later calls reuse it even if
			// jsonString differs.
			if(wordLevels == null)
				wordLevels = jsonObject.ToArray<JSON>("levels");

			// An index past the last level, or a level without "words", leaves puzzleList empty.
			if(index < wordLevels.Length)
			{
				JSON level = wordLevels[index];

				if(level.HasField("words"))
				{
					string[] words = level.ToArray<string>("words");

					puzzleList.AddRange(words);
				}
			}
		} 
		
		CreateViewWords();
	}


	/// <summary>
	/// A hint goes only to the first unsolved slot; if that slot reports true, it counts toward
	/// finishing the level.
	/// </summary>
	void RevealHintLetter()
	{
		for (int i = 0; i < wordList.Count; i++)
		{
			WordSlot slot = wordList[i];

			if (!slot.Solved)
			{
				if(slot.GiveAHint())
				{
					solvedWords++;

					if(solvedWords == wordList.Count)
					{
						LevelSolved();
					}
						
				}
				break;
			}
		}	
	}

	public void GiveAHint()
	{
		SoundPlayer.PlaySound("accept", 1);

		// With the default price of 1, a hint needs at least one coin, and the new balance is
		// copied into the game state's score.
		if(MoneyManager.Instance.Money >= hintPrice)
		{
			MoneyManager.Instance.Money -= hintPrice;
			CardGameSystem.GameStateManager.Instance.Scores = MoneyManager.Instance.Money;
			RevealHintLetter();
		}
		else
		{
			HintRewardVideoOrCoins();
		}
	}

	void OpenCoinPurchase()
	{
		// Saves the state and pauses so guesses are ignored while the purchase dialog is open,
		// then restores the state when the dialog reports a result.
		var save = state;

		state = State.Pause;

		EldeTo.Purchase.PurchaseDialog.Show(new string[] {"RM"}, new string[] {"Coins"}, (result) =>
		{
			state = save;
		});
	}

	void AddMediatorEvents()
	{
		// Cleared before every ad so OnAdClosed can tell whether this showing paid out.
		mediatorReward = false;

		if(!mediatorEvents)
		{
			mediatorEvents = true;

			AdMediator.Mediator.OnAdRewarded += Mediator_OnAdRewarded;
			AdMediator.Mediator.OnAdClosed += Mediator_OnAdClosed;
		}
	}

	void RemoveMediatorEvents()
	{
		if(mediatorEvents)
		{
			mediatorEvents = false;

			AdMediator.Mediator.OnAdRewarded -= Mediator_OnAdRewarded;
			AdMediator.Mediator.OnAdClosed -= Mediator_OnAdClosed;
		}
	}

	void Mediator_OnAdClosed(string adId, string viewId)
	{
		// Reacts only to the hint ad; if it closes with no reward reported, the
		// ONLY_WATCHED_REWARDED message is shown.
		if(string.Equals(adId, "main_reward") && string.Equals(viewId, "word_coins"))
		{
			if(!mediatorReward)
			{
				CardGameSystem.ChooseBox.Show(I2.Loc.ScriptLocalization.ONLY_WATCHED_REWARDED, new string[] {I2.Loc.ScriptLocalization.OK});
			}
			mediatorReward = false;
		}
	}

	void Mediator_OnAdRewarded(string adId, string viewId, AdMediator.MediatorReward reward)
	{
		if(string.Equals(adId, "main_reward") && string.Equals(viewId, "word_coins"))
		{
			// Marks the reward so the following close event shows no message, then reveals one
			// letter.
			mediatorReward = true;
			RevealHintLetter();
		}
	}

	public void HintRewardVideoOrCoins()
	{
		if(AdMediator.Mediator.IsLoaded("main_reward"))
		{
			CardGameSystem.ChooseBox.Show(new string[] {I2.Loc.ScriptLocalization.WATCH_A_VIDEO, I2.Loc.ScriptLocalization.More_Coins.ToUpper(), I2.Loc.ScriptLocalization.CANCEL}, (selected) =>
			{
				// Option 0 plays the rewarded ad and option 1 opens the coin purchase; any other
				// choice does nothing.
				if(selected == 0)
				{
					AddMediatorEvents();
					AdMediator.Mediator.Show("main_reward", "word_coins");
				}

				if(selected == 1)
				{
					OpenCoinPurchase();
				}
			});
		}
		else
		{
			OpenCoinPurchase();
		}
	}

	

	/// <summary>
	/// Compares the guess with every slot's word. A match on an unsolved slot solves it with a
	/// floating text effect. A match on an already solved slot plays a sound, shows a notice and
	/// returns at once, skipping the level-complete check. No match plays the unselect sound.
	/// </summary>
	public void CheckWord(string word)
	{
		bool valid = false;

		if (state == State.Play)
		{
			for (int i = 0; i < wordList.Count; i++)
			{

				WordSlot slot = wordList[i];

				if (!slot.Solved)
				{
					// The loop does not stop on a match, so every unsolved slot holding the same
					// word is solved by one guess.
					if (string.Equals(word, slot.word))
					{
						TextEffect effect = Instantiate<TextEffect>(effectText);
						effect.transform.SetPositionAndRotation(slot.transform.position, Quaternion.identity);
						effect.transform.SetParent(gamePanel.transform, true);
						effect.word.text = word;

						slot.ScaleAnimation(720f, 0.2f);
						slot.Solved = true;
						slot.ShowText();
						solvedWords++;
						valid = true;
					}
				}
				else if (string.Equals(word, slot.word))
				{
					valid = true;

					SoundPlayer.PlaySound("loop", 1f);

					ShowInfo(I2.Loc.ScriptLocalization.ALREADY_SOLVED_WORD);

					return;
				}
			}

			if(valid)
			{
				SoundPlayer.PlaySound("reward", 1f);
			}
			else
			{
				SoundPlayer.PlaySound("unselect", 1f);
			}


			if(solvedWords == wordList.Count)
			{
				LevelSolved();
			}
			
		}
	}

	public void GoHome()
	{
		Report();
		SoundPlayer.PlaySound("menu", 1);
		CyveTix.Game.UI.UIScene.LoadScene("SelectGame");
	}

	public void LevelSolved()
	{
        ShowInfo(I2.Loc.ScriptLocalization.Congratulation);
		SoundPlayer.PlaySound("create", 1);

		CurrentLevel++;

		// wordLevels.Length is the total level count; with 20 levels, solving index 19 sets
		// CurrentLevel to 20 and takes the else branch.
		if (CurrentLevel < wordLevels.Length)
		{
			state = State.WaitLevel;
			wordWheel.Hide();
			// Invoke by name waits one second, letting the wheel hide and the message show, before
			// the next level is built.
			Invoke("LoadNextLevel", 1f);

			AdMediator.Mediator.Show("main_full");
		}
		else
		{
			state = State.WaitLevel;
			wordWheel.Hide();

			ChooseMessageBox.Show(I2.Loc.ScriptLocalization.Congratulation.ToUpper(), I2.Loc.ScriptLocalization.Great_work_levels_start, 
				new string[] { I2.Loc.ScriptLocalization.OK }, (selected) =>
			{
				// After the last level is confirmed, progress wraps back to the first level.
				CurrentLevel = 0;
				Invoke("LoadNextLevel", 1f);
			});
		}
		
	}

	public void CreateViewWords()
	{
		SoundPlayer.PlaySound("loop", 1);

		// Shortest words come first, so the last entry, the longest, supplies the wheel's letters.
		puzzleList.Sort(SortByLength);
		
		for (int i = 0; i < puzzleList.Count; i++)
		{
			CreateWord(i, puzzleList[i]);
		}

		wordWheel.Create(puzzleList[puzzleList.Count - 1]);
	}

	private void DeleteWordSlots()
	{
		for (int i = 0; i < wordList.Count; i++)
		{
			WordSlot slot = wordList[i];
			slot.Visible = false;
		}
		// Slots are only hidden, not destroyed, because every level reuses the same child slots.
		wordList.Clear();

		wordWheel.Clear();

	}

	private void CreateWord(int index, string word)
	{

		WordSlot slot = wordSlots[index];
		slot.CreateWord(word);
		slot.Visible = true;
		wordList.Add(slot);
	}

	int ticks = 0;

	void Update()
	{
		// Converts the frame's seconds into TimeSpan ticks at 10,000,000 per second, so 0.016 s
		// adds 160,000 ticks.
		GameStateManager.Instance.GameTime += System.TimeSpan.FromTicks((long)(Time.deltaTime * System.TimeSpan.TicksPerSecond));

		ticks++;

		// ticks counts from 1 to 121 before resetting, so the score syncs with money every 121
		// frames.
		if(ticks > 120)
		{
			ticks = 0;
			GameStateManager.Instance.Scores = MoneyManager.Instance.Money;
		}
	}
}
