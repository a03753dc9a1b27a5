/*
 * A global singleton that queues tasks. New tasks wait in moreList and join the active list only
 * at the end of Update, so a task added mid-update starts next frame. Update runs the active tasks
 * in order up to and including the first blocking one. Ended tasks are removed afterward and
 * TaskEnded fires for each. A separate static counter tracks work in progress through IncWork and
 * DecWork.
 */
using System.Collections.Generic;

namespace CardGameSystem
{
    public class TaskManager
    {
        private static TaskManager instance = null;
        private List<Task> taskList = new List<Task>(16);
        private List<Task> moreList = new List<Task>(16);
        private List<Task> doneList = new List<Task>(16);
        private static int workCount = 0;

        public TaskManager()
        {

        }

        public static TaskManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TaskManager();
                }
                return instance;
            }
        }

        public static event TaskEnded TaskEnded;

        public bool IsBusy
        {
            get
            {
                // True while any task is active or still waiting to join.
                return (taskList.Count > 0) || (moreList.Count > 0);
            }
        }

        public static void IncWork()
        {
            ++workCount;
        }

        public static void DecWork()
        {
            --workCount;
        }
        
        public static bool IsWorking
        {
            // Each IncWork must be matched by one DecWork, or this stays true.
            get { return workCount  > 0; }
        }

        public void Reset()
        {
            taskList.Clear();
            moreList.Clear();
            doneList.Clear();
        }
        
        public void AddTask(Task task)
        {
            moreList.Add(task);
        }

        public Task GetTask(int index)
        {
            return index >= 0 && index < taskList.Count ? taskList[index] : null;
        }

        public void InsertTask(int index, Task task)
        {

        }

        public void Update(float delta)
        {
            // Ended tasks are collected and removed after the loop, because removing from a List
            // during foreach throws InvalidOperationException.
            foreach (Task t in taskList)
            {
                t.Update(delta);
                if (t.State == TaskState.Ended) // task is marked complete
                {
                    doneList.Add(t);
                }

                // The loop stops at a blocking task even if it just ended, so the tasks after it
                // get no update this frame.
                if (t.Blocking) break;
            }

            // New tasks join before removal, so one added this frame first updates next frame.
            foreach (Task t in moreList)
            {
                taskList.Add(t);
            }

            moreList.Clear();

            foreach (Task t in doneList)
            {
                if (taskList.Contains(t)) taskList.Remove(t);

                if (TaskEnded != null)
                    TaskEnded(t);
            }

            doneList.Clear();
        }
    }
}
