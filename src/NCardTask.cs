/*
 * Base task with wait and run times that does nothing and reports itself done.
 */
using CardGameSystem;

public class NCardTask
{
    public float WaitTime;
    public float TaskTime;
    public NCardTask()
    {
    }
    public virtual void UpdateState(float deltaTime)
    {
    }
    public virtual bool IsDone()
    {
        return true;
    }
}
