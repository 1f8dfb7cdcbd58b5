using System.Collections.Generic;
using System.Threading;

namespace Tomahawk.Runtime.Threading
{
    /// <summary>
    /// A worker thread that runs the tasks added to it one after another, calling each task's
    /// TaskFinished with its id when it ends. It waits for work until it is killed.
    /// </summary>
    public class ManagedThread
    {
        #region Fields
        private Thread thread;
        private Queue<ThreadTask> tasks = new Queue<ThreadTask>();
        private bool killed = false;
        #endregion

        #region Constructors
        /// <summary>
        /// hardwareThread named the Xbox 360 hardware thread to run on; on the desktop the system
        /// places the thread.
        /// </summary>
        public ManagedThread(int hardwareThread)
        {
            this.thread = new Thread(this.run);
            this.thread.IsBackground = true;
            this.thread.Start();
        }
        #endregion

        #region Public methods
        public void AddTask(ThreadTask task)
        {
            lock (this.tasks)
            {
                this.tasks.Enqueue(task);
                Monitor.Pulse(this.tasks);
            }
        }

        /// <summary>
        /// Drops the queued tasks and ends the thread; a task that is running finishes its call
        /// but gets no TaskFinished. It may be called from a task on this thread.
        /// </summary>
        public void KillImmediately()
        {
            lock (this.tasks)
            {
                this.killed = true;
                this.tasks.Clear();
                Monitor.Pulse(this.tasks);
            }
        }
        #endregion

        #region Private methods
        private void run()
        {
            while (true)
            {
                ThreadTask task;
                lock (this.tasks)
                {
                    while (!this.killed && this.tasks.Count == 0)
                    {
                        Monitor.Wait(this.tasks);
                    }
                    if (this.killed)
                    {
                        return;
                    }
                    task = this.tasks.Dequeue();
                }

                task.Task(task.TaskInput);

                if (!this.killed && task.TaskFinished != null)
                {
                    task.TaskFinished(task.TaskId);
                }
            }
        }
        #endregion
    }
}
