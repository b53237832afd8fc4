using System.ComponentModel;

namespace PhotoSearch.helpler
{
    class BackgroundWorkerHelper
    {
        /// <summary>
        /// Runs work on a BackgroundWorker; completed then runs back on the calling (UI) thread.
        /// </summary>
        public static void Run(DoWorkEventHandler work, RunWorkerCompletedEventHandler completed = null)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += work;
            if (completed != null)
            {
                worker.RunWorkerCompleted += completed;
            }
            worker.RunWorkerAsync();
        }
    }
}
