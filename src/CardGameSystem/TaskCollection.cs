/*
 * Updates its own child tasks each frame while Running and skips any that have ended. Unlike
 * GroupTask, it never finishes on its own: it leaves Running only when Finish is called. It then
 * needs two more updates to reach Ended and call the callback. Child tasks are never removed from
 * the list.
 */
using System;
using System.Collections.Generic;

namespace CardGameSystem
{
    public class TaskCollection : Task
    {
        private List<Task> taskList = new List<Task>();
        private Action<Task> TaskEndedCallback;
        protected int taskCount = 0;

        public TaskCollection(Action<Task> taskEndedCallback)
        {
            this.TaskEndedCallback = taskEndedCallback;
        }

        public void AddTask(Task task)
        {
            taskList.Add(task);
        }

        protected int Count
        {
            get
            {
                return taskList.Count;
            }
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
                    for (int i = 0; i < taskList.Count; ++i)
                    {
                        Task task = taskList[i];
                        if (task.State != TaskState.Ended)
                        {
                            task.Update(delta);
                        }
                    }
                    break;
                case TaskState.Finish:
                    // A single step here means TaskEnded runs on the next update rather than in
                    // this one.
                    State = TaskState.Finished;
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
