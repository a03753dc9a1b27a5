/*
 * Runs the start, abort and finish flow of the numbered Sudoku game through the static
 * SudokuGameState.Mode, which moves between None, Play, Pause and Solved. In None, PlayButton
 * opens a difficulty chooser. A choice resets timer and score, sets the reporter's mode id, builds
 * the SudokuTable2 grid, enters Play, and returns marking to its default. Pressing Play or Home
 * during Play pauses into the abort dialog. Solved records a win, reports statistics and shows the
 * time and score dialog, and NotSolved plays a failure sound before the abort dialog.
 */
using I2.Loc;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using CyveTix.Game;
using CyveTix.Game.Data;
using CyveTix.Game.UI;

using CardGameSystem;

public class SudokuGameManager2 : MonoBehaviour
{
    public GameObject buttonPlay;
    public string GameId;

    public static SudokuGameManager2 Instance { get; private set; }

    private void Awake ()
    {
        Instance = this;

        // Mode is static and outlives scene loads, so it is reset to None here; a leftover value
        // would otherwise make the buttons act as if a round were running.
        SudokuGameState.Mode = SudokuGameMode.None;
    }

    public void PlayButton()
    {
        switch(SudokuGameState.Mode)
        {
            case SudokuGameMode.None:

                // Choice indices follow the array order: 0 Easy, 1 Medium, 2 Hard. Cancel is index
                // 3, which matches no case, so Mode stays None and no grid is built.
                ChooseBox.Show(
                    I2.Loc.ScriptLocalization.Get(
                        I2.Loc.ScriptLocalization.DIFFICULTY_LEVEL),
                        new string[] {
                            ScriptLocalization.EASY,
                            ScriptLocalization.MEDIUM,
                            ScriptLocalization.HARD,
                            ScriptLocalization.CANCEL
                        }, selected => {

                        switch (selected)
                        {
                            case 0:
                                // Timer, score and mode id are reset before the grid is built, so
                                // statistics for this round start from zero under the right mode.
                                SudokuTimeScore.Instance.ResetSystem();
                                SudokuReporter.Instance.SetMode("Sudoku_Easy");
                                SudokuTable2.Instance.CreateSudoku(SudokuDifficulty.Easy);
                                // Each new game also turns marking off and resets the mark button,
                                // so a round never starts in marking mode left over from the
                                // previous one.
                                SudokuGameState.Mode = SudokuGameMode.Play;

                                // set buttons default
                                SudokuTable2.Instance.isMarking = false;
                                NumberButtons.Instance.MarkButtonDefault(true);
                                break;

                            case 1:
                                SudokuTimeScore.Instance.ResetSystem();
                                SudokuReporter.Instance.SetMode("Sudoku_Medium");
                                SudokuTable2.Instance.CreateSudoku(SudokuDifficulty.Medium);
                                SudokuGameState.Mode = SudokuGameMode.Play;

                                // set buttons default
                                SudokuTable2.Instance.isMarking = false;
                                NumberButtons.Instance.MarkButtonDefault(true);
                                break;

                            case 2:
                                SudokuTimeScore.Instance.ResetSystem();
                                SudokuReporter.Instance.SetMode("Sudoku_Hard");
                                SudokuTable2.Instance.CreateSudoku(SudokuDifficulty.Hard);
                                SudokuGameState.Mode = SudokuGameMode.Play;

                                // set buttons default
                                SudokuTable2.Instance.isMarking = false;
                                NumberButtons.Instance.MarkButtonDefault(true);
                                break;
                        }
                    });
                break;

            case SudokuGameMode.Play:
                // During Play the button pauses through AbortGame instead of restarting. In Pause
                // or Solved no case matches, so presses are ignored while a dialog is open.
                AbortGame();
                break;
        }
    }

    public void HomeButton()
    {
        switch(SudokuGameState.Mode)
        {
            case SudokuGameMode.None:
                SoundPlayer.PlaySound("menu", 1f);

                CardGameSystem.CardGameSetup.CallOnExitGame(GameId, false);

                UIScene.LoadScene("SelectGame");
                break;

            case SudokuGameMode.Play:
                AbortGame();
                break;
        }
    }

    public void Solved()
    {
        // IsWin is set before Report so the reporter's win-gated statistics count this round.
        SudokuReporter.IsWin = true;

        SudokuGameState.Mode = SudokuGameMode.Solved;

        SoundPlayer.PlaySound("fanfar", 1f);

        GameStatisticsReporter.Report();

        // Show solved dialog
        string sTime = SudokuTimeScore.Instance.Timer.Minutes.ToString("00") + ":" + SudokuTimeScore.Instance.Timer.Seconds.ToString("00");
        string sScore = SudokuTimeScore.Instance.Score.ToString("0000");

        // Time shows as two-digit minutes and seconds, so 3 min 7 s becomes "03:07", and the score
        // is padded to four digits, so 125 becomes "0125".
        SudokuResultDialog.Show(
            ScriptLocalization.SOLVED,
            ScriptLocalization.TIME,
            sTime,
            ScriptLocalization.SCORE,
            sScore,
            selected => {

                // The grid stays visible until the dialog closes; only then is it deleted and Mode
                // returned to None.
                SudokuTable2.Instance.Delete();
                SudokuGameState.Mode = SudokuGameMode.None;

                CardGameSystem.CardGameSetup.CallOnGameResultDialogClosed(GameId, false);
            });
    }

    public void NotSolved()
    {
        SoundPlayer.PlaySound("failed", 1f);

        AbortGame();
    }

    private void AbortGame()
    {
        // Mode goes to Pause before the dialog shows. Index 0 aborts, deleting the grid, recording
        // a loss and asking the framework for a new game, and any other index resumes Play.
        SudokuGameState.Mode = SudokuGameMode.Pause;

        ChooseBox.Show(
            ScriptLocalization.NOT_SOLVED,
            new string[] {
                ScriptLocalization.ABORT_GAME,
                ScriptLocalization.RESUME_GAME
            }, selected => {
                if (selected == 0)
                {
                    SudokuTable2.Instance.Delete();
                    SudokuGameState.Mode = SudokuGameMode.None;

                    // IsWin is cleared before Report so an aborted round is not counted as solved
                    // or rewarded.
                    SudokuReporter.IsWin = false;
                    GameStatisticsReporter.Report();

                    CardGameSystem.CardGameSetup.CallOnNewGame(GameId);
                }
                else {
                    SudokuGameState.Mode = SudokuGameMode.Play;
                }
            });
    }
}
