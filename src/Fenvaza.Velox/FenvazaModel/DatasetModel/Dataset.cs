/*
 * Models one dataset that is set up and acquired through ExternalControlHolder.Current. Setup
 * reads resolution and acquisition time, stores the estimate on the reporter and sets the shared
 * IsSetup flag that CanAcquire reads. Acquire sends a start request and then blocks on an
 * AutoResetEvent until AcquisitionFinished or AcquisitionTerminated signals it. Those callbacks
 * leave the outcome in resultsParsed and acquisitionError for Acquire to read after waking.
 * Finishing turns each non-XML file named after the run Guid, with its sibling XML metadata, into
 * channels and image results.
 */
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using Fenvaza.Interface.Dataset.Parameters;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Interface.Exceptions;
using Fenvaza.Velox.External;
using Fenvaza.Velox.FenvazaModel.AcquisitionReporterModel;
using Fenvaza.Velox.FenvazaModel.ImageResultModel;
using Fenvaza.Velox.FenvazaModel.LoggerModel;
using Fenvaza.Velox.FenvazaModel.ResultsModel;
using Fenvaza.Velox.HistoryTracking;
using Fenvaza.Velox.MetaData;
using Fenvaza.Velox.VeloxSettings;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Fenvaza.Velox.FenvazaModel.DatasetModel
{
    public class Dataset : IDataset
    {
        private string setupHint = "";
        private string canAcquireHint = "";
        private SetupState state;

        /// <summary>
        /// Replaced by a restored reporter when the dataset is built from a saved dataset.
        /// </summary>
        private AcquisitionReporter acquisitionReporter = new AcquisitionReporter();
        private Results results = new Results();
        private bool canSetup;
        private IAcquisitionParameters acquisitionParameters;
        /// <summary>
        /// Written by AcquisitionFinished and read by Acquire after it wakes; Acquire sets it back
        /// to false before each start.
        /// </summary>
        private bool resultsParsed;
        /// <summary>
        /// Non-null only after AcquisitionTerminated. Acquire clears it before each start and
        /// throws its text after waking.
        /// </summary>
        private string acquisitionError;
        /// <summary>
        /// The directory and Guid of the running acquisition. GetResultFiles searches this
        /// directory for files whose names begin with this Guid.
        /// </summary>
        private string currentAcquisitionDirectory = "";
        private Guid currentAcquisitionGuid = Guid.Empty;
        /// <summary>
        /// Starts unsignalled. Acquire waits on it and the two completion callbacks set it; it then
        /// resets itself, so the next wait blocks again.
        /// </summary>
        private System.Threading.AutoResetEvent acquisitionWaitHandle = new System.Threading.AutoResetEvent(false);

        public event EventHandler CanSetupChanged;
        public event EventHandler SetupHintChanged;
        public event EventHandler AcquisitionParametersChanged;
        public event EventHandler StateChanged;
        public event EventHandler CanAcquireChanged;
        public event EventHandler CanAcquireHintChanged;

        public bool CanSetup
        {
            get => canSetup;
            set
            {
                canSetup = value;
                CanSetupChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string SetupHint
        {
            get => setupHint;
            set
            {
                setupHint = value;
                SetupHintChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IAcquisitionParameters AcquisitionParameters
        {
            get => acquisitionParameters;
            set
            {
                acquisitionParameters = value;
                AcquisitionParametersChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Guid Id { get; }

        /// <summary>
        /// Each assignment sets a fixed hint for the new state, and Invalid also disables setup.
        /// StateChanged is raised last, so listeners see the updated hint. Any other state throws,
        /// but only after the field and log line are updated, and without the event.
        /// </summary>
        public SetupState State
        {
            get => state;
            set
            {
                state = value;
                Log.Info($"Dataset {Id}: Setup state changed to {value}");
                switch (State)
                {
                    case SetupState.NotSetup:
                        SetupHint =
                            "This dataset has not been setup yet. Please press Setup to run setup on the dataset";
                        break;
                    case SetupState.Invalid:
                        SetupHint =
                            "Cannot run Setup. The dataset might be invalid or the connection could not be established. Please check dataset settings or connection and try again!";
                        CanSetup = false;
                        break;
                    case SetupState.Successful:
                        SetupHint = "Setup is finished";
                        break;
                    case SetupState.Canceled:
                        SetupHint = "Setup is canceled";
                        break;
                    default:
                        throw new NotImplementedException($"No implementation to handle for state {State}.");
                }

                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reads a static flag on SharedSetupStateHolder, so every Dataset sees the same value.
        /// There is no setter, so Setup and Reset raise CanAcquireChanged themselves.
        /// </summary>
        public bool CanAcquire
        {
            get => SharedSetupStateHolder.IsSetup;
        }

        public string CanAcquireHint
        {
            get => canAcquireHint;
            set
            {
                canAcquireHint = value;
                CanAcquireHintChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public IAcquisitionReporter AcquisitionReporter => acquisitionReporter;

        public IResults Results => results;

        public IDataSetParameters Parameters => null;

        /// <summary>
        /// Never assigned in this class, so it stays null.
        /// </summary>
        public string Workspace { get; }
        public bool HasAcquisitionProperties => false;

        public Dataset(Guid id)
        {
            Id = id;
            Initialize();
        }

        /// <summary>
        /// Initialize runs first so the saved values overwrite its defaults. The State setter then
        /// replaces the restored SetupHint with the hint for the saved state.
        /// </summary>
        public Dataset(SavableDataSet savedDataset)
        {
            Initialize();
            Id = savedDataset.Id;
            CanAcquireHint = savedDataset.CanAcquireHint;
            CanSetup = savedDataset.CanSetup;
            SetupHint = savedDataset.SetupHint;
            State = savedDataset.State;

            results = new Results(savedDataset.Results);
            acquisitionReporter = new AcquisitionReporter(savedDataset.Reporter);

            // A restored dataset with CanSetup false and the shared flag clear would offer no
            // action. In that case setup is re-enabled and the reporter is forced back to Ready.
            if (CanSetup || CanAcquire)
            {
                return;
            }

            CanSetup = true;
            acquisitionReporter.AcquisitionState = AcquisitionState.Ready;
        }

        private void Initialize()
        {
            CanSetup = true;
            SetupHint = "Dataset created successfully. Pressing Setup will setup the dataset";
            CanAcquireHint = "Setup is required before acquiring";
        }

        public void StartBatchAcquisition()
        {
        }

        public void StopBatchAcquisition()
        {
        }

        /// <summary>
        /// Run Acquisition on the Dataset based on the given acquisition parameters
        /// </summary>
        public List<Guid> Acquire(IAcquisitionParameters acquisitionParameters)
        {
            // Proceeds only when the external control reports no running acquisition. Otherwise
            // control drops to the terminated path at the end, which returns an empty list.
            if (!ExternalControlHolder.Current.IsAcquiring())
            {
                // Initialize
                Log.Info("Acquiring dataset");
                CanSetup = false;
                CanAcquireHint = "Acquiring...";
                AcquisitionParameters = acquisitionParameters;
                acquisitionReporter.Start();

                // Determine external instruction parameters
                currentAcquisitionDirectory = Path.Combine(HistoryTracking.HistoryManager.ImagePath, Id.ToString());
                currentAcquisitionGuid = Guid.NewGuid();
                var quantMode = VeloxSettings.Settings.QuantificationMode;
                // With no mode chosen, the run is undone before throwing: setup is re-enabled, and
                // Finished returns the reporter to Ready with no time left.
                if (quantMode == QuantificationMode.None)
                {
                    // No quantification mode selected. Return
                    CanSetup = true;
                    Log.Info("Cannot start acquisition because no quantification mode has been selected. Please update in acquisition settings.");
                    acquisitionReporter.Finished();
                    throw new FenvazaException("Error starting acquisition. No quantification mode has been selected.");
                }

                // Passes the dataset Id and run Guid to the external control along with the start
                // request.
                Userdata userdata = new Userdata
                {
                    datasetId = Id,
                    acquisitionGuid = currentAcquisitionGuid
                };

                // Cleared before the start call so values left by a previous run cannot be read as
                // this run's outcome. The handle is reset in case it was left signalled.
                resultsParsed = false;
                acquisitionError = null;
                acquisitionWaitHandle.Reset();

                // Start Acquisition
                bool started = ExternalControlHolder.Current.Start(currentAcquisitionDirectory, currentAcquisitionGuid.ToString(),
                    quantMode, acquisitionParameters.X, acquisitionParameters.Y, acquisitionParameters.Z, userdata);

                // wait until acquisition event completes execution
                acquisitionWaitHandle.WaitOne();
                // Reached once a completion callback has set the handle. A terminated run surfaces
                // its error text as an ExternalException.
                if (acquisitionError != null)
                {
                    throw new System.Runtime.InteropServices.ExternalException(acquisitionError);
                }
                // Both the start call and result parsing must have succeeded. Otherwise, as after
                // a parse failure, execution falls to the terminated path below and returns an
                // empty list.
                if (started && resultsParsed)
                {
                    // Return the list of ids for the results obtained from acquisition
                    return results.GetLatestResult();
                }
            }

            // No Acquisition was completed
            Log.Error("External Velox control is currently acquiring. Cannot acquire new images!");
            // Shared exit for every case that yields no results: the busy check, an unsuccessful
            // start and a failed parse.
            acquisitionReporter.AcquisitionState = AcquisitionState.Terminated;
            return new List<Guid>();
        }

        public void Reset()
        {
            // Clears the static flag that CanAcquire reads. CanAcquireChanged is raised by hand
            // because CanAcquire has no setter.
            SharedSetupStateHolder.IsSetup = false;
            State = SetupState.NotSetup;
            CanAcquireChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            try
            {
                // Aborts only when the control reports this dataset as the one acquiring. A
                // FenvazaException from these calls is logged and swallowed.
                if (!ExternalControlHolder.Current.IsCurrentDatasetAcquiring(this))
                {
                    Log.Info("Current dataset is not acquiring. Abort request was unsuccessful.");
                }
                else
                {
                    ExternalControlHolder.Current.Abort();
                    CanSetup = true;
                    acquisitionReporter.AcquisitionState = AcquisitionState.Aborted;
                    acquisitionReporter.EstimatedTimeLeft = TimeSpan.Zero;
                    CanAcquireHint = "Acquisition is aborted. Press Acquire again to re-run acquisition.";
                }
            }
            catch (FenvazaException e)
            {
                Log.Warn("Error on stopping", e);
            }
        }

        /// <summary>
        /// Run setup on the Dataset
        /// </summary>
        public ISetupResults Setup()
        {
            // Starts with every value null, which is what callers get back when another dataset is
            // acquiring.
            var setupResults = new SetupResults();

            if (!ExternalControlHolder.Current.IsAcquiring())
            {
                // Initialize Setup
                ExternalControlHolder.Current.Setup(Id);
                Log.Info("Sending dataset to set up analytic acquisition");
                // Element 0 becomes the width and element 1 the height.
                var resolution = ExternalControlHolder.Current.GetResolution();
                if (resolution != null)
                {
                    setupResults = new SetupResults(resW: (int)resolution[0],
                        resH: (int)resolution[1]);
                }

                var acquisitionTime = ExternalControlHolder.Current.GetAcquisitionTime();
                // A zero time leaves EstimatedTime at its previous value and CanAcquireHint
                // unchanged. Any other value, -1 included, is stored as seconds.
                if (acquisitionTime != 0)
                {
                    // Set estimated time
                    acquisitionReporter.EstimatedTime = TimeSpan.FromSeconds(acquisitionTime);
                    CanSetup = true;
                    this.CanAcquireHint = "Ready to acquire. Pressing Acquire will run acquisition";
                }                    
                else
                    Log.Info("Unable to retrieve acquisition time");
            }
            else
            {
                Log.Info("Unable to run setup. Another dataset is acquiring at this time.");
                return setupResults;
            }

            // Setup is marked successful first and then downgraded if the control state is
            // Invalid. Through the State setter, that downgrade also disables setup.
            SharedSetupStateHolder.IsSetup = true;
            this.State = SetupState.Successful;

            // Tell user that dataset has invalid settings if control state is invalid or estimated time is invalid
            if (ExternalControlHolder.Current.GetControlState() == ControlState.Invalid)
            {
                this.State = SetupState.Invalid;
            }
            // An estimated time of -1 s, stored when the control reports -1, or an Invalid state
            // clears the shared flag, so CanAcquire becomes false.
            if (acquisitionReporter.EstimatedTime.TotalSeconds == -1 || this.State == SetupState.Invalid)
            {
                SharedSetupStateHolder.IsSetup = false;
                this.CanAcquireHint =
                    "Velox is not setup properly. Pressing From Velox Button on Analytics Tab will update state";
            }

            // A missing or non-square resolution, such as 1024 × 512, only changes the hint; the
            // shared flag keeps its value from above.
            if (setupResults.ResolutionWidth == null ||
                setupResults.ResolutionHeight == null || setupResults.ResolutionWidth != setupResults.ResolutionHeight)
            {
                CanAcquireHint =
                    "Velox is not setup properly. Pressing From Velox Button on Analytics Tab will update state";
            }
            CanAcquireChanged?.Invoke(this, EventArgs.Empty);

            return setupResults;
        }

        /// <summary>
        /// The error is stored before the handle is set, so Acquire sees it when it wakes.
        /// </summary>
        public void AcquisitionTerminated(string error)
        {
            acquisitionReporter.Terminated();
            acquisitionError = error;
            acquisitionWaitHandle.Set();
        }

        public void AcquisitionFinished()
        {
            Log.Info("Acquisition is finished. Acquisition results are now available");
            acquisitionReporter.Finished();
            acquisitionReporter.EstimatedTimeLeft = TimeSpan.Zero;
            CanSetup = true;
            CanAcquireHint = "Acquisition is finished";
            // The finally block sets the handle even when parsing throws, so a parse failure still
            // wakes Acquire. Acquire then finds resultsParsed false and returns an empty list,
            // while the FenvazaException goes to whoever called this method.
            try
            {
                ParseResults();
                resultsParsed = true;
            }
            catch (Exception e)
            {
                resultsParsed = false;
                Log.Error("Error parsing the Velox Results.", e);
                throw new FenvazaException("Unexpected error parsing the Velox results");
            }
            finally
            {
                acquisitionWaitHandle.Set();
            }
        }

        public void AcquisitionUpdate(double progressFraction)
        {
            acquisitionReporter.Update(progressFraction);
        }

        /// <summary>
        /// Parse the results obtained during acquisition for the Dataset
        /// </summary>
        private void ParseResults()
        {
            Log.Info("Parsing results.");

            // Get the list of result files
            List<FileInfo> resultFiles = GetResultFiles();
            // With no files the method returns quietly, and AcquisitionFinished still marks the
            // results as parsed.
            if (resultFiles == null || resultFiles.Count == 0)
            {
                Log.Info("Error, no acquired files detected");
                return;
            }

            // For every result file associated with the currently acquiring dataset create an
            // Image Result and store it.
            foreach (FileInfo resultFile in resultFiles)
            {
                // Get the metadata path if provided file is not xml
                if (Path.GetExtension(resultFile.FullName).ToLower().Equals(".xml")) continue;
                // XML files are not results themselves. Every other file reads its metadata from
                // the XML of the same name, so a.tif uses a.xml.
                string metadataPath = Path.ChangeExtension(resultFile.FullName, "xml");
                Log.Info("Parsing '" + metadataPath + "'...");
                var metadataObject = VeloxMetaDataReader.CreateMetadataObject(metadataPath);
                // A null metadata object stops the whole parse, and results already added for
                // earlier files stay in place.
                if (metadataObject == null)
                {
                    throw new Exception("Error: Unable to read meatadata");
                }

                // Get the Channel Name for this result file
                string channelName;
                Guid channelId;
                int numImages;
                Dictionary<string, Object> metaData;
                ImageResult imageResult;
                // A zero width or height means the size is read by opening the image. The channel
                // then gets the first unused name in the Stem_1, Stem_2 sequence; with Stem_1 and
                // Stem_2 taken, it becomes Stem_3.
                if (metadataObject.ImageWidth == 0 || metadataObject.ImageHeight == 0)
                {
                    // The image width and height isn't available in the metadata for wide field images. To set this, load the image
                    using (Image image = Image.FromFile(resultFile.FullName))
                    {
                        metadataObject.ImageWidth = image.Width;
                        metadataObject.ImageHeight = image.Height;
                    }

                    // Create Fake Velox Metadata
                    channelName = "Stem_1";
                    int i = 1;
                    while (results.DoesChannelExist(channelName))
                    {
                        i++;
                        channelName = $"Stem_{i}";
                    }
                    // White makes the new channel additive in CreateNewChannel.
                    metadataObject.DefaultColor = Color.White;
                    CreateNewChannel(channelName, metadataObject);
                }
                else
                {
                    // Determines quant data for channel name based on what information is provided
                    // If element exists, then it becomes the title
                    channelName = metadataObject.Element != null
                        ? $"{metadataObject.Element} ({metadataObject.QuantificationMode})"
                        : $"{metadataObject.Optics}_{metadataObject.Detector}";

                    // Create a new channel if necessary
                    if (!results.DoesChannelExist(channelName))
                    {
                        // If a channel with this name already exists it is reused, so files with
                        // the same element and mode, or the same optics and detector, share one
                        // channel.
                        CreateNewChannel(channelName, metadataObject);
                    }
                }

                // Create the Image Result
                channelId = results.GetChannelIdByChannelName(channelName);
                // Counts the images already in the channel so names number from 1. With two
                // stored, this one is named Image followed by the mode and 3.
                numImages = results.ImageResultsByChannelId.ContainsKey(channelId) ? results.ImageResultsByChannelId[channelId].Count() : 0;
                // Pixel sizes are multiplied by 10^6 and labelled μm, dwell is multiplied by 10^9
                // and labelled ns, and both image sizes get a px suffix.
                metaData = new Dictionary<string, object>
                {
                    { "ImageWidth", metadataObject.ImageWidth.ToString() + " px" },
                    { "ImageHeight", metadataObject.ImageHeight.ToString() + " px" },
                    { "ImageName", "Image " + metadataObject.QuantificationMode + " " + (numImages +  1).ToString() },
                    { "Detector", metadataObject.Detector },
                    { "Optics", metadataObject.Optics },
                    { "PixelSizeX", (metadataObject.PixelSizeX * Math.Pow(10,6)).ToString() + " μm" },
                    { "PixelSizeY", (metadataObject.PixelSizeY * Math.Pow(10,6)).ToString() + " μm" },
                    { "Dwell", (metadataObject.Dwell * Math.Pow(10,9)).ToString() + " ns" },
                    { "Frames", metadataObject.Frames }
                };
                // Optional fields are added only when present, so these keys can be absent from an
                // image's metadata.
                if (metadataObject.Element != null)
                {
                    metaData.Add("Element", metadataObject.Element);
                }
                if (metadataObject.QuantificationMode != null)
                {
                    metaData.Add("QuantificationMode", metadataObject.QuantificationMode);
                }
                if (metadataObject.EnergyLines != null)
                {
                    metaData.Add("EnergyLines", metadataObject.EnergyLines);
                }
                if (metadataObject.StemMagnification != null)
                {
                    metaData.Add("StemMagnification", metadataObject.StemMagnification);
                }

                imageResult = new ImageResult()
                {
                    Id = Guid.NewGuid(),
                    ImagePath = resultFile.FullName,
                    ChannelId = channelId,
                    Metadata = metaData,
                    AcquisitionParameters = AcquisitionParameters
                };
                // Extra file entries are attached only when the metadata names an experiment file.
                // The image, that file and the XML are then listed together.
                if (metadataObject.ExperimentFilepath != null)
                {
                    imageResult.ExtraFiles.Add(new ResultFile("Image File", resultFile.FullName));
                    imageResult.ExtraFiles.Add(new ResultFile("Emd File", metadataObject.ExperimentFilepath)); // To view experiment
                    imageResult.ExtraFiles.Add(new ResultFile("Metadata File", metadataPath));
                }
                
                // Add the image result
                results.AddImageResults(imageResult.ChannelId, imageResult);
            }
        }

        /// <summary>
        /// Get a list of the acquired data files in the currentAcquisitionDirectory folder. List will be
        /// empty if no acquired images are found
        /// </summary>
        /// <returns>List of image result file names</returns>
        private List<FileInfo> GetResultFiles()
        {
            // Matches every file in the run's directory whose name starts with the run Guid,
            // including the XML metadata that ParseResults skips.
            DirectoryInfo directoryInfo = new DirectoryInfo(currentAcquisitionDirectory);
            List<FileInfo> resultFiles = new List<FileInfo>();
            string fileString = currentAcquisitionGuid.ToString();

            try
            {
                resultFiles = directoryInfo.GetFiles(fileString + "*.*").ToList(); // list of all applicable files.
            }
            catch (UnauthorizedAccessException e)
            {
                // Access errors are logged and rethrown. Other errors, such as a missing
                // directory, propagate without the log entry.
                Log.Warn("Error getting result files", e);
                throw;
            }
            return resultFiles;
        }

        /// <summary>
        /// Registers a channel under a new Guid with metadata taken from the file. A Transparent
        /// default colour yields a white, non-additive channel; any other colour is kept and makes
        /// the channel additive.
        /// </summary>
        private void CreateNewChannel(string channelName, VeloxMetadata metadata)
        {
            // Create the channel metadata
            Dictionary<string, object> channelMetaData = new Dictionary<string, object>
            {
                { "ChannelName", channelName }
            };
            if (metadata.Element != null)
            {
                channelMetaData.Add("Element", metadata.Element);
            }
            if (metadata.QuantificationMode != null)
            {
                channelMetaData.Add("QuantificationMode", metadata.QuantificationMode);
            }

            // Create or Associate related channel group
            VeloxChannelGroup veloxChannelGroup = null;
            // A known mode reuses its existing group. An unknown mode gets a new group named after
            // the mode string, registered so later channels in that mode find it. Without a mode,
            // the channel has no group.
            if (metadata.QuantificationMode != null &&
                !results.TryGetChannelGroup(metadata.QuantificationMode, out veloxChannelGroup))
            {
                Log.Warn("Unknown Velox Quantification Mode in results: " + metadata.QuantificationMode);
                veloxChannelGroup = new VeloxChannelGroup(metadata.QuantificationMode, metadata.QuantificationMode);
                results.AddChannelGroup(veloxChannelGroup);
            }

            // Finally create  the channel
            var channelResultMetaData = new ChannelMetadata
            {
                Name = channelName,
                Color = metadata.DefaultColor == Color.Transparent ? Color.White : metadata.DefaultColor,
                IsAdditive = metadata.DefaultColor != Color.Transparent,
                Metadata = channelMetaData,
                ChannelGroupGuid = veloxChannelGroup?.Guid
            };

            // Add the channel
            results.AddChannel(Guid.NewGuid(), channelResultMetaData);
        }
    }

    /// <summary>
    /// Groups channels by quantification mode string. A new instance gets a fresh Guid, while the
    /// saved-form constructor keeps the stored one.
    /// </summary>
    class VeloxChannelGroup : IChannelGroup
    {
        public VeloxChannelGroup(string displayName, string veloxModeStr)
        {
            DisplayName = displayName;
            Guid = System.Guid.NewGuid();
            VeloxQuantificationModeString = veloxModeStr;
        }

        public VeloxChannelGroup(SavableVeloxChannelGroup savable)
        {
            DisplayName = savable.DisplayName;
            Guid = savable.Guid;
            VeloxQuantificationModeString = savable.VeloxQuantificationModeString;
        }

        /// <inheritdoc/>
        public string DisplayName { get; set; }

        /// <inheritdoc/>
        public Guid Guid { get; set; }

        public string VeloxQuantificationModeString { get; set; }

        public override bool Equals(object obj)
        {
            // Equal only when all three properties match; other types fall back to the base
            // comparison. GetHashCode is built from the same three values, so it agrees with
            // Equals.
            if (obj is VeloxChannelGroup v)
            {
                return v.DisplayName == DisplayName && v.Guid == Guid && v.VeloxQuantificationModeString == VeloxQuantificationModeString;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode() => Tuple.Create(DisplayName, Guid, VeloxQuantificationModeString).GetHashCode();
    }

    /// <summary>
    /// Setup fills the resolution from the control and leaves the field width null.
    /// UseSystemImageHorizontalFieldWidth is never assigned, so it is always false.
    /// </summary>
    public class SetupResults : ISetupResults
    {
        /// <inheritdoc/>
        public double? ImageHorizontalFieldWidthMeters { get; }

        /// <inheritdoc/>
        public bool UseSystemImageHorizontalFieldWidth { get; }

        /// <inheritdoc/>
        public int? ResolutionWidth { get; }

        /// <inheritdoc/>
        public int? ResolutionHeight { get; }

        public SetupResults(double? hfw = null, int? resW = null, int? resH = null)
        {
            ImageHorizontalFieldWidthMeters = hfw;
            ResolutionWidth = resW;
            ResolutionHeight = resH;
        }
    }
}
