/*
 * Tracks the play timer, the score and a reward that shrinks over time, and shows them in the UI.
 * While in Play mode, each frame adds time to the timer and the game state, and every 15 seconds
 * the reward drops by one, from 99 down to 1. AddScore adds the current reward, so quicker correct
 * moves are worth more. Text is refreshed every 11th frame, or every frame once solved, while the
 * reward ring is redrawn each frame.
 */
using CardGameSystem;
using MinigameExtentions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SudokuTimeScore : MonoBehaviour {
    public static SudokuTimeScore Instance { get; private set; }

    public int Score { get; private set; }

    public TextMeshProUGUI textTime;
    public TextMeshProUGUI textScore;
    public TextMeshProUGUI textReward;
    public TextMeshProUGUI textReward2;
    public Image imageReward;
    public GameObject rewardEffect;

    public SudokuTime Timer;

    /// <summary>
    /// Points per scored move: set to 99 on reset and never below 1.
    /// </summary>
    private int Reward;
    /// <summary>
    /// Seconds left until the reward next drops.
    /// </summary>
    private float RewardTimer = 15f;
    public AudioClip[] sounds;
    private AudioSource audioSource;

    void Awake() {
        audioSource = GetComponent<AudioSource>();
        Instance = this;
        ResetSystem();
    }

    /// <summary>
    /// Indices outside the sounds array are ignored, with no sound played.
    /// </summary>
    public void PlaySound(int index) {
        if (index >= 0 && index < sounds.Length) {
            audioSource.PlayOneShot(sounds[index]);
        }
    }

    public void AddScore() {
        PlaySound(0);
        Score += Reward;
    }

    /// <summary>
    /// The score is kept at 0 or above, so 5 minus 10 gives 0.
    /// </summary>
    public void DelScore(int value) {
        Score -= value;

        if (Score < 0) {
            Score = 0;
        }
    }

    /// <summary>
    /// Also resets the shared GameStateManager, so the game time restarts together with this timer.
    /// </summary>
    public void ResetSystem() {
        Timer.TotalSeconds = 0;
        Score = 0;
        Reward = 99;
        RewardTimer = 15f;
        GameStateManager.Instance.Reset();
        UpdateValues();
        UpdateImage();
    }

    public void UpdateValues() {
        textTime.text = string.Format("{0:00}:{1:00}", Timer.Minutes, Timer.Seconds);
        textScore.text = Score.ToString("00000");
        textReward.text = Reward.ToString("00");
        textReward2.text = textReward.text;
    }

    /// <summary>
    /// The ring shows how far the current 15-second cycle has run; a RewardTimer of 6 gives (15 -
    /// 6) / 15 = 0.6. At the minimum reward it stays full.
    /// </summary>
    public void UpdateImage() {
        if (Reward > 1) {
            imageReward.fillAmount = Mathf.Clamp01((15f - RewardTimer) / 15f);
        } else {
            imageReward.fillAmount = 1;
        }
    }

    private int counter;
    void Update() {
        SudokuGameMode mode = SudokuGameState.Mode;

        if (mode == SudokuGameMode.Play) {
            GameStateManager.Instance.GameTime += System.TimeSpan.FromTicks((long)(Time.deltaTime * System.TimeSpan.TicksPerSecond));
            Timer.TotalSeconds += Time.deltaTime;
            RewardTimer -= Time.deltaTime;
            if (RewardTimer <= 0) {
                GameObject go = Instantiate(rewardEffect);
                go.transform.SetPositionAndRotation(imageReward.transform.position, Quaternion.identity);
                PlaySound(1);
                // Adding 15 keeps any overshoot, so -0.02 becomes 14.98 and the cycles do not
                // drift.
                RewardTimer += 15;
                Reward = Mathf.Clamp(Reward - 1, 1, 99);
            }
        }

        counter++;

        // The counter passes 10 on every 11th frame.
        if (counter > 10 || SudokuGameState.Mode == SudokuGameMode.Solved) {
            counter = 0;
            UpdateValues();
        }

        UpdateImage();
    }

    /// <summary>
    /// 125.7 seconds gives Minutes 2 and Seconds 5. Seconds truncates before taking % 60, and
    /// Minutes has no upper bound.
    /// </summary>
    public struct SudokuTime {
        public float TotalSeconds;
        public int Minutes {
            get {
                return (int)(TotalSeconds / 60);
            }
        }

        public int Seconds {
            get {
                return (int)TotalSeconds % 60;
            }
        }
    }
}
