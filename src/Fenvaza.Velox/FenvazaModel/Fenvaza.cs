/*
 * Holds the Velox acquisition datasets in an observable collection. It restores them from
 * HistoryManager during construction and writes them back on Dispose. Terminated, finished and
 * progress events raised by ExternalControlHolder.Current are routed to the dataset whose id
 * travels in the event's Userdata. A HealthCheck created in Initialize polls the connection, and
 * each status change to Ok detaches and reattaches those three handlers on the current external
 * control.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Fenvaza.Interface;
using Fenvaza.Interface.About;
using Fenvaza.Interface.ApplicationLogger;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.HealthCheck;
using Fenvaza.Velox.External;
using Fenvaza.Velox.FenvazaModel.AboutModel;
using Fenvaza.Velox.FenvazaModel.DatasetModel;
using Fenvaza.Velox.FenvazaModel.HealthCheckModel;
using Fenvaza.Velox.FenvazaModel.LoggerModel;
using Fenvaza.Velox.HistoryTracking;
using Fenvaza.Velox.Services;
using Fenvaza.Velox.Services.SettingsService;

namespace Fenvaza.Velox.FenvazaModel
{
    public class Fenvaza : IFenvaza
    {
        private HealthCheck healthCheck;
        public bool IsQueuingSupported => false;
        public bool HasDatasetParameters => false;

        /// <summary>
        /// LoadPreviousData replaces this with a new collection when saved history is not empty.
        /// CreateDataset, GetDataset, SaveState and Reset all work on whichever instance is
        /// current.
        /// </summary>
        public ObservableCollection<Dataset> Datasets = new ObservableCollection<Dataset>();

        /// <summary>
        /// The logger is registered before Initialize runs, so anything logged during
        /// initialization reaches it.
        /// </summary>
        public Fenvaza(IApplicationLogger applicationLogger)
        {
            Log.AddLogger(applicationLogger);
            FenvazaServices.RegisterService<ISettingsService>(() => new SettingsService());
            Initialize();
        }

        /// <summary>
        /// The workspace argument is ignored. Each call makes a dataset with a fresh random Guid
        /// and adds it to Datasets, which is what lets GetDataset, the acquisition event handlers
        /// and SaveState see it.
        /// </summary>
        public IDataset CreateDataset(string workspace)
        {
            Dataset dataset = new Dataset(Guid.NewGuid());
            Log.Info($"Creating new dataset with id={dataset.Id}");
            Datasets.Add(dataset);

            return dataset;
        }

        public IDataset CreateDataset(Guid templateDatasetId, string workspace)
        {
            throw new NotSupportedException("Velox does not support tempalted acquisition");
        }

        public bool IsDatasetCloningSupported => false;

        /// <summary>
        /// Returns null instead of throwing for an unknown id, and the event handlers rely on this
        /// through their null-conditional calls. Single throws if two datasets share the id. The
        /// workspace argument is ignored.
        /// </summary>
        public IDataset GetDataset(Guid datasetId, string workspace)
        {
            if (Datasets.Any(i => i.Id == datasetId))
            {
                return Datasets.Single((dataset => dataset.Id == datasetId));
            }
            
            Log.Info($"Dataset with id={datasetId} does not exist");
            return null;
        }

        public IHealthCheck HealthCheck => healthCheck;

        public IAbout About => new About();

        /// <summary>
        /// Polling stops first, so a later status change cannot reattach the handlers. The handlers
        /// are then detached, state is saved and the control disconnects. Any exception is logged
        /// as a warning, and the remaining steps are skipped.
        /// </summary>
        public void Dispose()
        {
            try
            {
                healthCheck.Stop();
                ExternalControlHolder.Current.Terminated -= ExternalControlOnTerminated;
                ExternalControlHolder.Current.Finished -= ExternalControlOnFinished;
                ExternalControlHolder.Current.Update -= ExternalControlOnUpdate;
                SaveState();
                ExternalControlHolder.Current?.Disconnect();
                GC.SuppressFinalize(this);
            }
            catch (Exception e)
            {
                Log.Warn("Error disposing Fenvaza", e);
            }
        }

        private void HealthCheck_StatusChanged(object sender, EventArgs e)
        {
            RegisterJobStatusEventHandlers();
        }
        
        /// <summary>
        /// Removing before adding keeps exactly one subscription per handler across repeated Ok
        /// transitions, since removing a handler that is not attached does nothing.
        /// </summary>
        private void RegisterJobStatusEventHandlers()
        {
            if (healthCheck.Status == HealthStatus.Ok)
            {
                ExternalControlHolder.Current.Terminated -= ExternalControlOnTerminated;
                ExternalControlHolder.Current.Finished -= ExternalControlOnFinished;
                ExternalControlHolder.Current.Update -= ExternalControlOnUpdate;

                ExternalControlHolder.Current.Terminated += ExternalControlOnTerminated;
                ExternalControlHolder.Current.Finished += ExternalControlOnFinished;
                ExternalControlHolder.Current.Update += ExternalControlOnUpdate;
            }
        }

        private void SaveState()
        {
            List<IDataset> datasetsList = new List<IDataset>();
            foreach (Dataset dataset in Datasets)
            {
                datasetsList.Add(dataset);
            }
            HistoryManager.SaveState(datasetsList);
        }

        private void LoadPreviousData()
        {
            List<Dataset> loadedDatasets = HistoryManager.LoadState();
            if(loadedDatasets.Any())
                Datasets = new ObservableCollection<Dataset>(loadedDatasets);
        }

        /// <summary>
        /// args.Userdata must be the Userdata type, otherwise the cast throws. An unknown dataset
        /// id makes GetDataset return null, and the event is dropped. The finished and update
        /// handlers use the same lookup.
        /// </summary>
        private void ExternalControlOnTerminated(object sender, TerminatedEventArgs args)
        {
            Userdata userData = (Userdata) args.Userdata;
            Dataset dataset = (Dataset) GetDataset(userData.datasetId, "");
            dataset?.AcquisitionTerminated(args.Reason);
        }

        private void ExternalControlOnFinished(object sender, FinishedEventArgs args)
        {
            Userdata userData = (Userdata) args.Userdata;
            Dataset dataset = (Dataset) GetDataset(userData.datasetId, "");
            dataset?.AcquisitionFinished();
        }

        private void ExternalControlOnUpdate(object sender, UpdateEventArgs args)
        {
            Userdata userData = (Userdata) args.Userdata;
            Dataset dataset = (Dataset) GetDataset(userData.datasetId, "");
            dataset?.AcquisitionUpdate(args.ProgressFraction);
        }

        /// <summary>
        /// Clears only the in-memory collection. A reset followed by Dispose therefore passes an
        /// empty list to HistoryManager.SaveState.
        /// </summary>
        public void Reset()
        {
            Datasets.Clear();
            Log.Info("All datasets have been cleared.");
        }

        /// <summary>
        /// History is loaded before subscribing so that events can resolve restored datasets. The
        /// HealthCheck constructor starts its polling timer at once.
        /// </summary>
        private void Initialize()
        {
            LoadPreviousData();
            healthCheck = new HealthCheck();
            healthCheck.StatusChanged += HealthCheck_StatusChanged;
            ExternalControlHolder.Current.Terminated += ExternalControlOnTerminated;
            ExternalControlHolder.Current.Finished += ExternalControlOnFinished;
            ExternalControlHolder.Current.Update += ExternalControlOnUpdate;
        }
    }
}
