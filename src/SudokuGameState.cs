/// <summary>
/// Play is the only mode, and SudokuTable2 accepts taps only in this mode.
/// </summary>
public enum SudokuGameMode
{
    Play,
}

public static class SudokuGameState {
    public static SudokuGameMode Mode = SudokuGameMode.Play;
}
