/*
 * A game effect whose DoEffect does nothing for any input.
 */
using CardGameSystem;

public class JumpAndRotate : GameEffect
{
	public override void DoEffect(Deck source, Deck target, Card card)
	{
	}
}
