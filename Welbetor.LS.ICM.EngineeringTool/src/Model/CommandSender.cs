/*
 * Sends a block of text as one command per CRLF-separated line, through the function given to the
 * constructor, on a BackgroundWorker thread. Start fills JobList and launches the worker;
 * bw_DoWork sends each job in order, and bw_RunWorkerCompleted either relaunches the worker for
 * another full pass or raises JobDone. Stop only sets IsStop, which bw_DoWork checks before each
 * job, so a job already being sent still finishes. Count holds the number of finished worker runs
 * since the last Start.
 */
using System.Linq;
using System.Windows;

namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class CommandSender
    {
        #region event

        /// <summary>
        /// 非同期動作が終了すると発生するイベント
        /// </summary>
        public event System.EventHandler JobDone = delegate { };

        #endregion
        /// <summary>
        /// Called once per job line with the line text; its return value is ignored.
        /// </summary>
        private System.Func<string, string> SendCommand;
        private System.ComponentModel.BackgroundWorker bw;

        public System.Collections.Generic.List<string> JobList { get; set; }

        private int count;
        public int Count { get { return this.count; } }
        private int maxCount = 0;
        private bool isContinue = false;
        private bool isStop = false;
        public bool IsStop { get { return this.isStop; } set { this.isStop = value; } }

        private readonly string[] separator = new string[] { "\r\n" };

        public CommandSender(System.Func<string, string> act)
        {
            this.bw = new System.ComponentModel.BackgroundWorker();
            this.bw.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bw_DoWork);
            this.bw.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            this.JobList = new System.Collections.Generic.List<string>();
            this.SendCommand = act;
        }

        private void bw_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (isStop)
            {
                e.Result = false;
                return;
            }

            // JobList is enumerated on the worker thread, so it must not be changed until JobDone
            // is raised, or the foreach throws.
            foreach (string job in this.JobList)
            {
                if (isStop)
                {
                    e.Result = false;
                    return;
                }
                this.SendCommand(job);
            }

            // The Result tells the completion handler whether to run another pass; both stop
            // checks above report false.
            if (isContinue)
                e.Result = true;
            else
                e.Result = false;
        }

        private void bw_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            count++;

            try
            {
                // Reading e.Result rethrows any exception raised in bw_DoWork, which lands in the
                // catch below. Example: continuous with maxCount 3 relaunches at count 1 and 2 and
                // ends at count 3, so the list is sent three times; non-continuous sends it once
                // whatever maxCount is.
                if (e.Result != null && ((bool)e.Result == true) && (count < maxCount))
                {
                    this.bw.RunWorkerAsync();
                }
                else
                    this.JobDone(this, System.EventArgs.Empty);
            }
            catch (System.Exception ex)
            {
                // An error after Stop is not reported, but JobDone is still raised on this path.
                if(!isStop)
                    new Welbetor.LS.ICM.Util.ErrorReporterForTool { MaxMessageLength = 100 }.ShowAndSaveMessageExeption(ex, "CommandSender", "EngineeringTool");
                this.JobDone(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// コマンドを送信
        /// </summary>
        /// <param name="text"></param>
        public void Start(string text, bool isContinuous, int maxCount, int sleep_Millisecond)
        {
            this.IsStop = false;
            this.count = 0;
            if (this.MakeComand(text))
            {
                isContinue = isContinuous;
                this.maxCount = maxCount;
                this.bw.RunWorkerAsync();
            }
            else
                System.Windows.MessageBox.Show("Please Find your Command");
        }

        public void Stop()
        {
            this.IsStop = true;
        }

        private bool MakeComand(string text)
        {
            this.JobList.Clear();

            var jobList = text.Split(this.separator, System.StringSplitOptions.RemoveEmptyEntries).ToList();
            for (int i = 0; i < jobList.Count; i++)
            {
                this.JobList.Add(jobList[i]);
            }

            return true;
        }
    }
}
