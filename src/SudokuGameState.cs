/// <summary>
/// Game-wide mode; SudokuTable2 accepts board taps only while it equals Play.
/// </summary>
public static class SudokuGameState {
    public static SudokuGameMode Mode = SudokuGameMode.Play;
}
