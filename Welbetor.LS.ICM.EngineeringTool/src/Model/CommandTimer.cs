/*
 * Parses command text into a queue of jobs and sends each job's commands through a caller-supplied
 * function, either once or repeatedly at an interval. MakeComand fills JobList, and the
 * BackgroundWorker's DoWork takes one job at a time. For a single-shot job, the completion handler
 * starts the worker again for the next job; for a repeated job, the DispatcherTimer sends at each
 * tick and restarts the worker after the last repeat. The fields count, currentJOB, IsStop and
 * isContinu are shared across these handlers, so runs go through Start and end through Stop or an
 * empty list, which raises JobDone. In continuous mode the saved text is parsed again whenever the
 * list empties, so the sequence loops until Stop is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Threading;


namespace Welbetor.LS.ICM.EngineeringTool.Model
{
    public class CommandTimer
    {
        private DispatcherTimer timer;
        private BackgroundWorker bw;

        /// <summary>
        /// Sends one command and returns its reply; it is called once per command on every send.
        /// </summary>
        private Func<string, string> SendCommand;
        public event EventHandler JobDone = (sender, arg) => { };

        CommandTimerJOB currentJOB;
        public List<CommandTimerJOB> JobList { get; set; }
        private int count = 0;
        private bool isStop = false;
        public bool IsStop
        {
            get { return isStop; }
            set { isStop = value; }
        }
        bool isContinu;
        /// <summary>
        /// Reused buffers that SendCommandList clears and refills on each send, so the lists passed
        /// to ActNotice change on the next send.
        /// </summary>
        private List<string> sdCommands = new List<string>();
        private List<string> rdCommands = new List<string>();

        public CommandTimer(Func<string, string> act)
        {
            bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);

            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            JobList = new List<CommandTimerJOB>();
            SendCommand = act;
        }

        /// <summary>
        /// Handles jobs whose RepeatCount is not 1. Each tick sends the full list, so RepeatCount 3
        /// with a 500 ms interval sends about 0.5, 1.0 and 1.5 s after the start and then runs
        /// PostProcess. A RepeatCount of 0 or less still sends once, because count reaches 1 on the
        /// first tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            count++;
            SendCommandList();

            if (count >= currentJOB.RepeatCount)
            {
                count = 0;
                timer.Stop();
                if (currentJOB.PostProcess != null)
                {
                    currentJOB.PostProcess();
                }
                if (!IsStop)
                {
                    bw.RunWorkerAsync();
                }
            }
            // When Stop was called before the count was reached, the timer ends here without
            // running PostProcess or starting another job.
            if (IsStop)
            {
                count = 0;
                timer.Stop();
            }
        }

        /// <summary>
        /// Runs on the worker thread, so PreProcess, PostProcess, single-shot sends and the JobDone
        /// raised here all run off the UI thread. Result tells the completion handler what to do:
        /// null reloads the text, true runs the next job, and false waits or ends the run.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // In continuous mode an empty list does not end the run: the null result makes the
            // completion handler parse tmpText again and start over.
            if (JobList.Count == 0 && isContinu)
            {
                e.Result = null;
                return;
            }
            if ((JobList.Count == 0 ||IsStop))
            {
                JobDone(this, EventArgs.Empty);
                e.Result = false;
                return;
            }


            // The job is removed before it runs, so each parsed job runs once per parse.
            currentJOB = JobList.First();
            JobList.Remove(currentJOB);
            if (currentJOB.PreProcess != null)
            {
                currentJOB.PreProcess();
            }
            if (currentJOB.RepeatCount == 1)
            {
                SendCommandList();
                if (currentJOB.PostProcess != null)
                {
                    currentJOB.PostProcess();
                }
                e.Result = true;
            }
            else
            {
                // The worker finishes here and timer_Tick takes over, restarting the worker after
                // the last repeat.
                timer.Interval = currentJOB.Intervel;
                timer.Start();
                e.Result = false;
            }

            // In continuous mode, each dispatched job is followed by a 50 ms pause before the
            // completion handler runs.
            if (isContinu)
            {
                Thread.Sleep(50);
            }
        }

        public Action<DateTime, List<string>, List<string>> ActNotice { get; set; }

        /// <summary>
        /// Sends the commands of currentJOB in order, records each reply, and passes both lists to
        /// ActNotice with the time taken before the first send.
        /// </summary>
        private void SendCommandList()
        {
            sdCommands.Clear();
            rdCommands.Clear();
            var sdDateTime = DateTime.Now;

            foreach (var s in currentJOB.CommandList)
            {
                var r = this.SendCommand(s);
                sdCommands.Add(s);
                rdCommands.Add(r);
            }
            if (ActNotice != null)
            {
                ActNotice(sdDateTime, sdCommands, rdCommands);
            }
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // True means start the next job now; false means the timer or the end of the list
            // decides what happens next.
            // A failed job ends the run, as the end of the list does.
            if (e.Error != null)
            {
                JobDone(this, EventArgs.Empty);
                return;
            }
            if (e.Result != null && (bool)e.Result)
            {
                bw.RunWorkerAsync();
            }
            else if (e.Result == null)
            {
                this.MakeComand(tmpText);
                bw.RunWorkerAsync();
            }
        }

        string tmpText = "";
        /// <summary>
        /// On a parse failure nothing runs and a message box is shown. The text is kept in tmpText
        /// so that continuous mode can rebuild the list.
        /// </summary>
        public void Start(string text, bool isContinuous)
        {
            IsStop = false;
            count = 0;
            if (MakeComand(text))
            {
                isContinu = isContinuous;
                tmpText = text;
                bw.RunWorkerAsync();

            }
            else
            {
                MessageBox.Show("Please Find your Command");

            }
        }
        /// <summary>
        /// Runs whatever JobList already holds without parsing it. isContinu keeps its value from
        /// the last call to Start(text, ...).
        /// </summary>
        public void Start()
        {
            IsStop = false;
            count = 0;

            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Ends a repeating job at once; otherwise the next DoWork sees IsStop, raises JobDone and
        /// starts nothing more.
        /// </summary>
        public void Stop()
        {
            IsStop = true;
            timer.Stop();
        }

        string[] separator = new string[] { "\r\n" };
        /// <summary>
        /// Lines are split on CRLF and empty lines are dropped. Plain lines collect into a
        /// single-shot job. A line containing REPEAT, as REPEAT,count[,milliseconds], opens a block
        /// that runs up to the next line containing END. For example, A, REPEAT,3,500, B, END, C
        /// gives three jobs: [A] sent once, [B] sent three times every 500 ms, and [C] sent once.
        /// Any exception, such as a non-numeric count or a block with no END line, returns false
        /// and leaves JobList partly filled.
        /// </summary>
        private bool MakeComand(string text)
        {
            JobList.Clear();
            var result = text.Split(separator, StringSplitOptions.RemoveEmptyEntries).ToList();
            CommandTimerJOB job = null;
            try
            {
                for (int i = 0; i < result.Count; i++)
                {
                    if (job == null)
                    {
                        job = new CommandTimerJOB();

                    }
                    if (result[i].Contains("REPEAT"))
                    {
                        // Plain lines gathered before the block become their own job, so they run
                        // ahead of it.
                        if (job.CommandList.Count != 0)
                        {
                            JobList.Add(job);
                            job = null;
                            job = new CommandTimerJOB();
                        }
                        var splitCom = result[i].Split(',');
                        job.RepeatCount = int.Parse(splitCom[1]);
                        if (splitCom.Count() > 2)
                        {
                            job.Intervel = new TimeSpan(0, 0, 0, 0, int.Parse(splitCom[2]));
                        }
                        // Steps past the REPEAT line. The END line is skipped by the loop
                        // increment after continue.
                        i++;
                        while (!result[i].Contains("END"))
                        {
                            job.CommandList.Add(result[i]);
                            i++;
                        }
                        JobList.Add(job);
                        job = null;
                        continue;

                    }
                    job.CommandList.Add(result[i]);
                }

                if (job != null)
                {
                    JobList.Add(job);
                }
            }
            catch
            {
                return false;
            }


            return true;
        }
    }

    /// <summary>
    /// A command list sent RepeatCount times, with optional hooks that run before the first send
    /// and after the last one.
    /// </summary>
    public class CommandTimerJOB
    {
        public CommandTimerJOB()
        {
            this.CommandList = new List<string>();
        }

        public string JobName { get; set; }

        /// <summary>
        /// Defaults to one second and is read only when RepeatCount is not 1.
        /// </summary>
        TimeSpan intervel = new TimeSpan(0, 0, 1);
        public TimeSpan Intervel
        {
            get { return intervel; }
            set { intervel = value; }
        }
        int repeatCount = 1;
        public int RepeatCount
        {
            get { return repeatCount; }
            set { repeatCount = value; }
        }
        public Action PreProcess { get; set; }
        public Action PostProcess { get; set; }
        public List<string> CommandList { get; set; }

    }


}
