/*
 * Subscribes to PokerControl results in Awake and unsubscribes in OnDestroy. It maps the hand to a
 * payout from the coin table for the current bet and updates the balance and info text through
 * PokerGameManager. It publishes the outcome in the static IsWin and Coins, then triggers a
 * statistics report. It also shows the win or loss mark, particles and half-second-delayed sounds.
 */
using System;
using UnityEngine;
using CardGameSystem;
using UnityEngine.UI;
using I2.Loc;

[RequireComponent(typeof(AudioSource))]
public class VideoPokerResultListener : MonoBehaviour
{
	
	/// <summary>
	/// Rows are indexed by bet - 1, so bet runs 1 to 5. Columns are indexed by 8 minus the hand
	/// index and ascend from jacks or better to royal flush. Bet 1 with jacks or better reads
	/// [0][0] = 1; bet 5 with a royal flush reads [4][8] = 4000. The payout includes the stake, so
	/// the net gain is the payout minus the bet.
	/// </summary>
	int[][] coins = new int[][]
	{
		new int[] {1, 2, 3, 4, 6, 9, 25, 50, 250},
		new int[] {2, 4, 6, 8, 12, 18, 50, 100, 500},
		new int[] {3, 6, 9, 12, 18, 27, 75, 150, 750},
		new int[] {4, 8, 12, 16, 24, 36, 100, 200, 1000},
		new int[] {5, 10, 15, 20, 30, 45, 125, 250, 4000},
	};

	[Header("Effect Images")]
	public ImageColorBlink winMark;
	public SpriteColorBlink lostMark;
	public Image lastWinLine;

	[Header("Big Win Effect")]
	public ParticleSystem winParticles1;
	public ParticleSystem winParticles2;

	/// <summary>
	/// Indexed by the same hand index as the switch below, with royal flush at 0; only the y
	/// position is used.
	/// </summary>
	[Header("Win Line Places")]
	public Transform[] winLines;

	[Header("Audio Clips")]
	public AudioClip winSound;
	public AudioClip lostSound;
	public AudioClip bigSound;

	AudioSource audioSource;

	static Action amm;
	static Action amn;

	private void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		PokerControl.OnResult += PokerControl_OnResult;
	}

	private void OnDestroy()
	{
		PokerControl.OnResult -= PokerControl_OnResult;
	}

    void PokerControl_OnResult(PokerHand hand)
	{
		Debug.Log("PokerControl_OnResult");
		// -1 marks a hand with no payout, including None and any hand not listed.
		int ind = -1;
		switch (hand)
		{
			case PokerHand.RoyalFlush:
				ind = 0; break;
			case PokerHand.StraightFlush:
				ind = 1; break;
			case PokerHand.FourOfKind:
				ind = 2; break;
			case PokerHand.FullHouse:
				ind = 3; break;
			case PokerHand.Flush:
				ind = 4; break;
			case PokerHand.Straight:
				ind = 5; break;
			case PokerHand.ThreeOfKind:
				ind = 6; break;
			case PokerHand.TwoPairs:
				ind = 7; break;
			case PokerHand.JacksOrBetter:
				ind = 8; break;
			case PokerHand.None:
			default:
				break;
		}

		if (ind > -1)
		{
            // A royal flush also plays both particle systems and bigSound immediately.
            if (ind == 0)
            {
                winParticles1.Play();
                winParticles2.Play();
                audioSource.PlayOneShot(bigSound);
            }
            // Invoke calls PlayWin by name after 0.5 s, so renaming that method silently stops the
            // sound.
            Invoke("PlayWin", 0.5f);
		
			// Example: bet 3 with a full house gives ind 3, column 5, coins[2][5] = 27. AddWin
			// then receives 24, and Coins is 24.
			int win = coins[PokerGameManager.Instance.bet-1][8-ind];

			PokerGameManager.Instance.ShowInfo(ScriptLocalization.WINS_NOTIFY + " " + win.ToString(), 4f);
			PokerGameManager.Instance.AddWin(win- PokerGameManager.Instance.bet);
			// IsWin and Coins must be set before Report, because the reporter reads them while
			// handling it.
			IsWin = true;
			Coins = win - PokerGameManager.Instance.bet;
			CyveTix.Game.Data.GameStatisticsReporter.Report();

			// Moves the win marker and line to the height of the winning hand's row, keeping the
			// marker's x.
			Vector3 pos = winMark.transform.position;
			pos.y = winLines[ind].position.y;
			lastWinLine.transform.position = pos;
			winMark.gameObject.SetActive(true);
			winMark.transform.position = pos;
			winMark.Play(() =>{});
		}
		else
		{
			// A loss subtracts the bet. Coins holds the bet so the reporter's MoneyUsed records
			// it.
			PokerGameManager.Instance.AddWin(-PokerGameManager.Instance.bet);
			PokerGameManager.Instance.ShowInfo(ScriptLocalization.NO_WINS, 4f);
			IsWin = false;
			Coins = PokerGameManager.Instance.bet;
			CyveTix.Game.Data.GameStatisticsReporter.Report();
			Invoke("PlayLost", 0.5f);
			lostMark.Play(() => { });
		}
	}

    public static bool IsWin { get; private set; }

    public static int Coins { get; private set; }

    void PlayWin()
	{
		audioSource.PlayOneShot(winSound);
	}

	void PlayLost()
	{
		audioSource.PlayOneShot(lostSound);
	}
}
