// The board's play state for Sokoban: GameController steps through it each frame (written from its callers).
namespace Sokoban
{
	public enum GameMode
	{
		None,
		ShowMap,
		Play,
		Solved,
		Wait,
		Done,
		Hide,
		NextLevel
	}
}
