/*
 * A blocking task that finishes once it is first in the manager's active list. Because TaskManager
 * stops its loop at a blocking task, the tasks queued after it wait until every earlier task is
 * gone.
 */
namespace CardGameSystem
{
    public class CardTaskWait : Task
    {
        public CardTaskWait()
        {
            Blocking = true;
        }

        public override void Update(float delta)
        {
            var task = TaskManager.Instance.GetTask(0);
            if (task == this)
            {
                Finish();
            }
        }

        protected override void TaskFinish()
        {
            // Goes straight to Ended, so the manager removes it in the same update.
            State = TaskState.Ended;
        }

        public void AddUndo()
        {
            GameStateManager.Instance.AddUndo(new UndoWaitEntry());
        }
    }
}
