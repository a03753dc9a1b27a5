/*
 * The base for every task: it holds the state and flags that TaskManager and parent tasks read,
 * plus the hooks subclasses override. Events are on by default.
 */
namespace CardGameSystem
{
    public abstract class Task
    {
        public Task()
        {
            CallEvents = true;
        }

        public TaskState State { get; protected set; }

        public bool Blocking { get; set; }

        public bool IsUndo { get; set; }

        public bool CallEvents { get; set; }

        public abstract void Update(float delta);

        protected virtual void TaskBegan() { }
        protected virtual void TaskEnded() { }
        protected virtual void TaskUpdate(float delta) { }
        protected virtual void TaskFinish() { }
        protected virtual bool IsFinished() { return true; }

        /// <summary>
        /// A second call while State is still Finish does nothing, so TaskFinish runs once per
        /// entry into Finish.
        /// </summary>
        public void Finish()
        {
            if (State != TaskState.Finish)
            {
                State = TaskState.Finish;
                TaskFinish();
            }
        }
    }
}
