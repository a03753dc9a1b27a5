/*
 * The base for time-driven tasks. It counts up WaitTime, then calls TaskBegan and enters Running.
 * While Running it advances TaskTimer, computes Progress, calls TaskUpdate and, at TaskTime, calls
 * TimerEnded, which by default moves to Finish. Later checks in the same call move it on to
 * Finished and Ended when IsFinished allows. With TimerEnabled off, TaskUpdate runs each frame
 * with no progress until a subclass changes State.
 */
using System;
using UnityEngine;

namespace CardGameSystem
{
    public class TimerTask : Task
    {
        public float WaitTime;
        public float TaskTime;
        public float WaitTimer;
        public float TaskTimer;
        private Action<Task> TaskEndedCallback;

        public float Progress { get; private set; }
        public bool TimerEnabled { get; set; }

        public TimerTask(float waitTime, float taskTime, Action<Task> taskEndedCallback = null)
        {
            WaitTime = waitTime;
            TaskTime = taskTime;
            TaskEndedCallback = taskEndedCallback;
        }

        protected virtual void TimerBegan() { }

        protected virtual void TimerEnded() { 
            State = TaskState.Finish;
            TaskFinish();
        }

        public override void Update(float delta)
        {
            if (State == TaskState.Wait)
            {
                WaitTimer += delta;
                if (WaitTimer >= WaitTime)
                {
                    // Leftover wait time carries into the first running step, e.g. WaitTime 0.5
                    // reached at 0.52 gives that step a delta of 0.02.
                    delta = WaitTimer - WaitTime;
                    WaitTimer = WaitTime;
                    TaskBegan();
                    State = TaskState.Running;
                }
            }

            if (State == TaskState.Running)
            {
                bool timerStarting = TaskTimer == 0f;
                TaskTimer += delta;
                if (TimerEnabled)
                {
                    // True on the first timed update, before any time has accumulated.
                    if (timerStarting)
                    {
                        TimerBegan();
                    }
                    if (TaskTimer >= TaskTime)
                    {
                        // The clamp makes the last timed frame report exactly 1.
                        TaskTimer = TaskTime;
                    }
                    
                    // e.g. TaskTime 0.4 with TaskTimer 0.1 gives 0.25; a TaskTime of 0 gives 1 at
                    // once.
                    Progress = Mathf.Clamp01(TaskTime > 0f ? TaskTimer / TaskTime : 1f);
                    TaskUpdate(delta);
                    if (TaskTimer >= TaskTime)
                    {
                        TimerEnded();
                    }
                }
                else
                {
                    TaskUpdate(delta);
                }                
            }

            // These checks run in sequence, so a task can go from Running to Ended within one
            // update.
            if (State == TaskState.Finish && IsFinished())
            {
                State = TaskState.Finished;
            }

            if (State == TaskState.Finished)
            {
                TaskEnded();
                State = TaskState.Ended;
                if (TaskEndedCallback != null) TaskEndedCallback(this);
            }
        }
    }
}
