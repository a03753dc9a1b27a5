/// <summary>
/// Two sudoku enums: difficulty, and a game mode that defaults to None.
/// </summary>
public enum SudokuDifficulty
{
    Easy,
    Medium,
    Hard
}

public enum SudokuGameMode
{
    None,
    Play,
    Pause,
    Solved
}
