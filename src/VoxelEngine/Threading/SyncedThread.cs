using System.Threading;

namespace VoxelEngine.Threading
{
    /// <summary>
    /// Work done on a thread of its own, in step with the main thread. The owner calls Update once
    /// a frame on the main thread: when the worker is idle, it runs OnWorkDone for the pass just
    /// finished, then OnWorkStart, then lets the worker run DoWork.
    /// </summary>
    public abstract class SyncedThread
    {
        private readonly AutoResetEvent workReady = new AutoResetEvent(false);
        private Thread thread;
        private volatile bool working;
        private volatile bool passDone;
        private volatile bool stopped;

        protected abstract void OnWorkStart();

        protected abstract void DoWork();

        protected abstract void OnWorkDone();

        public void Start()
        {
            thread = new Thread(Run) { IsBackground = true };
            thread.Start();
        }

        public void Update()
        {
            if (working || stopped)
                return;

            if (passDone)
            {
                passDone = false;
                OnWorkDone();
            }

            OnWorkStart();
            working = true;
            workReady.Set();
        }

        /// <summary>
        /// Lets the pass that is running finish, then ends the worker.
        /// </summary>
        public void Stop()
        {
            stopped = true;
            workReady.Set();
            thread.Join();
        }

        private void Run()
        {
            while (true)
            {
                workReady.WaitOne();
                if (stopped)
                    return;

                DoWork();
                passDone = true;
                working = false;
            }
        }
    }
}
