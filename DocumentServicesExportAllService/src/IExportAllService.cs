/*
 * Declares the contract for an export run driven by caller callbacks: progress and range updates,
 * a step that turns calculated PersistedData into the objects to export, and a final report of
 * processed objects paired with integers.
 */
using AutoMapper;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;
using DocumentServicesClient.Utilities;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

namespace DocumentServicesExportAll.Services
{
    public interface IExportAllService
    {
        Task StartProcess(
            Action<int> updateProgressBar,
            Action<int, long> updateProgressBarMaximumValue,
            Func<PersistedData, List<PersistedDataObject>> calculatingDone,
            Action<List<KeyValuePair<PersistedDataObject, int>>, string> processingDone,
            string basePath,
            System.Threading.CancellationToken cancellationToken,
            bool exportFoldersWithDocumentsOnly,
            Action<int> calculationProgressMaxValue);

        /// <summary>
        /// Matches ElapsedEventHandler, so it can be attached to a System.Timers.Timer's Elapsed
        /// event.
        /// </summary>
        void TimerEvent(object source, ElapsedEventArgs e);
    }
}
