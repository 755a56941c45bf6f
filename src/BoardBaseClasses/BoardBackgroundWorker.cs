/*
 * Runs work on a dedicated background thread and reports back through events. A single
 * BoardWorkerEventArgs carries the argument into DoWork, which can set its Result. Afterwards
 * either the completed event or, when DoWork threw, the failed event is raised with the caught
 * exception in Error.
 */
using System;
using System.Threading;

namespace BoardBaseClasses
{
    public class BoardWorkerEventArgs<TArg, TResult> : EventArgs
    {
        public BoardWorkerEventArgs(TArg argument)
        {
            Argument = argument;
        }

        public TArg Argument { get; }

        public TResult Result { get; set; }

        public Exception Error { get; set; }
    }

    /// <summary>
    /// Runs DoWork on a background thread, then raises RunWorkerCompleted, or RunWorkerFailed
    /// when DoWork throws.
    /// </summary>
    public class BoardBackgroundWorker<TArg, TResult>
    {
        public event EventHandler<BoardWorkerEventArgs<TArg, TResult>> DoWork;

        public event EventHandler<BoardWorkerEventArgs<TArg, TResult>> RunWorkerCompleted;

        public event EventHandler<BoardWorkerEventArgs<TArg, TResult>> RunWorkerFailed;

        public void RunWorkerAsync(TArg argument)
        {
            var e = new BoardWorkerEventArgs<TArg, TResult>(argument);
            // Each call starts its own thread. IsBackground lets the process exit without waiting
            // for it, and every event is raised on that thread, not the caller's.
            new Thread(() =>
            {
                try
                {
                    DoWork?.Invoke(this, e);
                }
                catch (Exception ex)
                {
                    e.Error = ex;
                    RunWorkerFailed?.Invoke(this, e);
                    // Returning here keeps a failed run from also raising RunWorkerCompleted.
                    return;
                }
                RunWorkerCompleted?.Invoke(this, e);
            }) { IsBackground = true }.Start();
        }
    }
}
