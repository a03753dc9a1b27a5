/*
 * A move task whose per-frame update does nothing.
 */
using UnityEngine;
using CardGameSystem;

public class NCardTaskMove : NCardTask
{
    public NCardTaskMove()
        : base()
    {
    }
    public override void UpdateState(float deltaTime)
    {
    }
}
