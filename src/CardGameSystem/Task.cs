namespace CardGameSystem
{
    /// <summary>
    /// Lifecycle order: Wait, Running, Finish (requested), Finished (about to end), Ended (removed
    /// by manager).
    /// </summary>
    public enum TaskState { Wait, Running, Finish, Finished, Ended }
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
        /// Guards against running TaskFinish twice.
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
