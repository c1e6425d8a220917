/*
 * Runs a measurement folder search on a thread-pool thread and returns right away. Exec picks the
 * exclusion set, queues a work item that hands the path, depth, exclusions and callbacks to the
 * searcher, and writes a trace entry. Results arrive only through the callbacks, on the pool
 * thread. Dispose releases the searcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PFAnalysis.Controller;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFData.MetaData.Ex;

namespace Welbetor.LS.PFAnalysis.Provider
{
    public class GetMeasurementListCommand : IDisposable
    {
        private MeasurementFolderSearcher engine = new MeasurementFolderSearcher();

        internal MeasurementFolderSearcher Engine
        {
            get { return engine; }
            set { engine = value; }
        }

        /// <summary>
        /// Exec captures the set object when it is called. Replacing the set later does not affect
        /// a search already queued, but changing the same instance does.
        /// </summary>
        public HashSet<string> ExclusionFolderList
        {
            get { return exclusionFolderList; }
            set { exclusionFolderList = value; }
        }

        public void Exec(string path, int depth, Action<string, int, IMetaDataConvertor, string> progressCallBack,
            Action clearAct, Action completeSearchData, bool exclusionFolder = false)
        {
            // Without the flag, an empty set is passed instead of the stored exclusions.
            var taskExclusion = exclusionFolder ? exclusionFolderList : new HashSet<string>();
            ThreadPool.QueueUserWorkItem((context) =>
            {
                // A command disposed before this runs has no engine left, so nothing is searched.
                var taskEngine = Engine;
                if (taskEngine != null)
                {
                    taskEngine.SearchData(path, depth, taskExclusion, progressCallBack, clearAct, completeSearchData);
                }
            });

            // Written just after queuing, so it may appear before the search starts or finishes.
            PFCommands.Logger.Write(null, new TraceLog("GetMeasurementListCommand::" + path));
        }

        /// <summary>
        /// Default names passed to the search when exclusionFolder is true.
        /// </summary>
        private HashSet<string> exclusionFolderList = new HashSet<string>() { "Analysis", "Analyses", "PFAnalysis", "PFCommon" };

        public void Dispose()
        {
            // Clearing the field makes a second Dispose do nothing, and a search already queued
            // finds no engine and does not run.
            if (engine != null)
            {
                engine.Dispose();
                engine = null;
            }
        }
    }
}
