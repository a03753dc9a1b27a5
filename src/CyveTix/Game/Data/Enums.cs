/*
 * Declares lookup of statistics values by id, where a finder can return another finder as its
 * owner, plus a task-ended callback, task states and undo entry kinds.
 */
namespace CyveTix.Game.Data
{
    public interface IStatisticsValueFinder
    {
        StatisticsValue Find(string id);
        IStatisticsValueFinder GetOwner();
    }
}

namespace CardGameSystem
{
    public delegate void TaskEnded(Task task);
    public enum TaskState
    {
        Wait,
        Running,
        Finish,
        Finished,
        Ended
    }
    public enum UndoEntryType
    {
        Move,
        Drag,
        Turn,
        Score,
        User,
        Pack,
        Block,
        MoveGroup,
        Deal,
        Wait
    }
}
