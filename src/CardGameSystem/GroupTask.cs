/*
 * Watches an array of tasks that are updated elsewhere and finishes once all of them have ended.
 * It never updates them itself. Progress is the fraction that has ended. State moves from Wait to
 * Running to Finished to Ended, and the callback runs after TaskEnded.
 */
using System;

namespace CardGameSystem
{
    public class GroupTask : Task
    {
        private Action<Task> TaskEndedCallback;
        private Task[] Tasks;
        public float Progress { get; private set; }

        public GroupTask(Task[] tasks, Action<Task> taskEndedCallback)
        {
            this.Tasks = tasks;
            this.TaskEndedCallback = taskEndedCallback;
        }

        private float CheckTaskProgress()
        {
            float value = 0f;
            for (int i = 0; i < Tasks.Length; ++i)
            {
                var task = Tasks[i];
                if (task.State == TaskState.Ended)
                {
                    ++value;
                }
            }
            // Fraction ended, e.g. 2 of 4 gives 0.5; an empty array counts as all ended and gives 1.
            return Tasks.Length == 0 ? 1f : value / Tasks.Length;
        }

        public override void Update(float delta)
        {
            switch (State)
            {
                case TaskState.Wait:
                    State = TaskState.Running;
                    TaskBegan();
                    break;
                case TaskState.Running:
                    Progress = CheckTaskProgress();
                    // The comparison is exact, e.g. 4 of 4 gives exactly 1f; any smaller count
                    // stays below 1.
                    if (Progress == 1f)
                    {
                        State = TaskState.Finished;
                    }
                    break;
                case TaskState.Finished:
                    TaskEnded();
                    State = TaskState.Ended;
                    if (TaskEndedCallback != null) TaskEndedCallback(this);
                    break;
            }
        }
    }
}
