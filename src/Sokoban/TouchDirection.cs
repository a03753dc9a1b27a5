// The direction read from a drag by SokobanTouchControl for GameController (written from its callers).
namespace Sokoban
{
	public enum TouchDirection
	{
		None,
		Left,
		Up,
		Right,
		Down
	}
}
