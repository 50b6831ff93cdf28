/*
 * Collects the results of an acquisition: channel ids in the order they were added, each channel's
 * metadata and image results, extra files, and channel groups keyed by a quantification mode
 * string. AddChannel registers a channel once and raises ChannelListChanged. AddImageResults
 * stores an image result and rewrites its image as a scaled 16-bit single-channel file, using a
 * factor from the settings chosen by the result's QuantificationMode. It then queues the result
 * for GetLatestResult and raises ImageResultAvailable. Lookups by channel name scan the metadata
 * dictionary and stop at the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Utils;
using Fenvaza.Velox.FenvazaModel.DatasetModel;
using Fenvaza.Velox.FenvazaModel.ImageResultModel;
using Fenvaza.Velox.FenvazaModel.LoggerModel;
using Fenvaza.Velox.HistoryTracking;
using Fenvaza.Velox.Services;
using Fenvaza.Velox.Services.SettingsService;

namespace Fenvaza.Velox.FenvazaModel.ResultsModel
{
    public class Results : IResults
    {
        public IEnumerable<Guid> ChannelList => channelList;

        List<Guid> channelList = new List<Guid>();
        /// <summary>
        /// Holds the results added since the last GetLatestResult call, which empties it.
        /// </summary>
        List<IImageResult> latestImageResults = new List<IImageResult>();

        public Dictionary<Guid, IEnumerable<IImageResult>> ImageResultsByChannelId { get; } = new Dictionary<Guid, IEnumerable<IImageResult>>();
        public Dictionary<Guid, IChannelMetadata> ChannelMetadaByChannelId { get; } = new Dictionary<Guid, IChannelMetadata>();
        public List<IResultFile> ExtraFiles { get; } = new List<IResultFile>();

        public event EventHandler ChannelListChanged;

        /// <summary>
        /// Scans every channel's list and returns the first result with a matching id, or null if
        /// there is none.
        /// </summary>
        public IImageResult GetImageResult(Guid imageResultId)
        {
            foreach (IEnumerable<IImageResult> imageResultLists in ImageResultsByChannelId.Values)
            {
                IImageResult found = imageResultLists.FirstOrDefault(imgResult => imgResult.Id == imageResultId);
                if (found != null)
                    return found;
            }
            return null;
        }

        public event EventHandler<IImageResult> ImageResultAvailable;

        List<VeloxChannelGroup> channelGroupList = new List<VeloxChannelGroup>();

        public IEnumerable<IChannelGroup> ChannelGroupList => channelGroupList;


        /// <summary>
        /// The second arguments of these four default groups match the QuantificationMode cases
        /// handled in DetermineScalingFactor.
        /// </summary>
        public Results()
        {
            // add defaults
            channelGroupList.Add(new VeloxChannelGroup("int", "Int"));
            channelGroupList.Add(new VeloxChannelGroup("net", "Net"));
            channelGroupList.Add(new VeloxChannelGroup("wt%", "Wt"));
            channelGroupList.Add(new VeloxChannelGroup("at%", "At"));
        }

        /// <summary>
        /// Groups come only from the saved state, so the four defaults are not added here.
        /// </summary>
        public Results(SavableResults savedResults)
        {
            channelList = savedResults.ChannelList.ToList();
            channelGroupList = CreateChannelGroupList(savedResults.ChannelGroupList);
            ImageResultsByChannelId = savedResults.GetImageResultsDictionary();
            ChannelMetadaByChannelId = savedResults.GetChannelMetaDataDictionary();
        }

        List<VeloxChannelGroup> CreateChannelGroupList(IEnumerable<IChannelGroup> channelGroupList)
        {
            List<VeloxChannelGroup> returnList = new List<VeloxChannelGroup>();
            foreach (IChannelGroup group in channelGroupList)
            {
                returnList.Add(new VeloxChannelGroup(group as SavableVeloxChannelGroup));
            }
            return returnList;
        }

        /// <summary>
        /// Matching uses string.Equals, so it is case-sensitive.
        /// </summary>
        public bool DoesChannelExist(string channelName)
        {
            foreach (var entry in ChannelMetadaByChannelId)
            {
                if (entry.Value.Name.Equals(channelName))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the first channel whose name matches is checked for stored image results.
        /// </summary>
        public bool DoesChannelHaveResult(string channelName)
        {
            foreach (var entry in ChannelMetadaByChannelId)
            {
                if (entry.Value.Name.Equals(channelName))
                    return ImageResultsByChannelId.ContainsKey(entry.Key);
            }

            return false;
        }

        /// <summary>
        /// Returns Guid.Empty when no channel has this name, so callers must test for it.
        /// </summary>
        public Guid GetChannelIdByChannelName(string channelName)
        {
            foreach (var entry in ChannelMetadaByChannelId)
            {
                if (entry.Value.Name.Equals(channelName))
                    return entry.Key;
            }

            return Guid.Empty;
        }

        public void AddChannel(Guid channelId, IChannelMetadata metadata)
        {
            // A repeated id is ignored without a log entry or event, and its metadata is not
            // replaced; this guard also keeps the dictionary Add below from throwing on a
            // duplicate key.
            if (channelList.Contains(channelId))
                return;

            channelList.Add(channelId);
            ChannelMetadaByChannelId.Add(channelId, metadata);

            Log.Info($"Channel '{metadata.Name}' added to results");

            ChannelListChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The channel does not have to be registered through AddChannel first.
        /// </summary>
        public void AddImageResults(Guid channelId, ImageResult results)
        {
            if (ImageResultsByChannelId.ContainsKey(channelId))
            {
                // The stored sequence is copied into a new list and then assigned back, so the
                // dictionary entry is replaced rather than changed in place.
                List<IImageResult> imageResultsList = ImageResultsByChannelId[channelId].ToList();
                imageResultsList.Add(results);
                ImageResultsByChannelId[channelId] = imageResultsList;
            }
            else
            {
                ImageResultsByChannelId[channelId] = new List<IImageResult>() { results };
            }

            // The conversion runs before the event is raised, so subscribers already see ImagePath
            // pointing at the normalized file.
            ConvertTo16bit1Channel(results);

            latestImageResults.Add(results);
            Log.Info($"Image results added for channel {channelId}");

            ImageResultAvailable?.Invoke(this, results);
        }

        private void ConvertTo16bit1Channel(ImageResult result)
        {
            // Convert to 16 bit 1 channel.
            string outputPath;
            // AnyDepth keeps the file's original bit depth instead of reducing it to 8 bits.
            using (var image = OpenCvSharp.Cv2.ImRead(result.ImagePath, OpenCvSharp.ImreadModes.AnyDepth))
            {
                double scalingFactor = DetermineScalingFactor(result);

                Log.Info($"Converting image {result.ImagePath} to 16CU1 and scaling bit depth by {scalingFactor}");
                // Each pixel is multiplied by scalingFactor and saturated into the 0–65535 range;
                // with a factor of 2, a pixel of 40000 becomes 65535.
                image.ConvertTo(image, OpenCvSharp.MatType.CV_16UC1, scalingFactor);

                string directory = System.IO.Path.GetDirectoryName(result.ImagePath);
                string ext = System.IO.Path.GetExtension(result.ImagePath);
                string filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(result.ImagePath);
                // For example, "data/Fe.tif" becomes "data/Fe normalized.tif" in the same folder.
                outputPath = System.IO.Path.Combine(directory, filenameWithoutExtension + " normalized" + ext);

                image.SaveImage(outputPath, new OpenCvSharp.ImageEncodingParam[] { new OpenCvSharp.ImageEncodingParam(OpenCvSharp.ImwriteFlags.TiffCompression, (int)TiffCompressionConfig.AnalyticTiffCompressOption) });
            }

            try
            {
                // Tag copying is optional: a false result or an exception is only logged, and the
                // normalized file is used either way.
                bool success = FenvazaUtilities.CopyVeloxTiffTags(result.ImagePath, outputPath);
                var successString = success ? "successfully" : "failed";
                Log.Info($"Copy Velox TiffTags {successString}.");
            }
            catch (Exception ex)
            {
                Log.Warn($"Parsing Tiff Tags failed. This is optional, Acquisition continues without the tags", ex);
            }

            // The original file stays on disk; the result simply points at the normalized copy
            // from now on.
            result.ImagePath = outputPath;
        }

        /// <summary>
        /// The settings service is looked up again on every access.
        /// </summary>
        ISettingsService SettingsService
        {
            get
            {
                return FenvazaServices.GetService<ISettingsService>();
            }
        }
        /// <summary>
        /// Returns 1 when the metadata has no QuantificationMode or the mode is not one of the four
        /// handled values.
        /// </summary>
        private double DetermineScalingFactor(ImageResult result)
        {
            double scalingFactor = 1;
            if (result.Metadata.ContainsKey("QuantificationMode"))
            {
                string quantificationMode = (string)result.Metadata["QuantificationMode"];
                switch (quantificationMode)
                {
                    case "Wt":
                        scalingFactor = SettingsService.Settings.WtQuantificationBitDepthScaleFactor;
                        break;
                    case "At":
                        scalingFactor = SettingsService.Settings.AtQuantificationBitDepthScaleFactor;
                        break;
                    case "Net":
                        scalingFactor = SettingsService.Settings.NETQuantificationBitDepthScaleFactor;
                        break;
                    case "Int":
                        scalingFactor = SettingsService.Settings.IntQuantificationBitDepthScaleFactor;
                        using (var tiff = BitMiracle.LibTiff.Classic.Tiff.Open(result.ImagePath, "r"))
                        {
                            // For Int mode the original file's bits per sample is read, and any
                            // depth other than 16 (for example 32) switches to the post-filtered
                            // factor.
                            var bitDepth = tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.BITSPERSAMPLE)[0].ToInt();    
                            if (bitDepth != 16)
                                scalingFactor = SettingsService.Settings.IntPostFilteredQuantificationBitDepthScaleFactor;
                            
                        }
                        break;
                    default:
                        scalingFactor = 1.0;
                        break;
                }
                Log.Info($"Image QuantificationMode is {quantificationMode}. Settings scaling factor to {scalingFactor}");
            }

            return scalingFactor;
        }

        /// <summary>
        /// Each id is returned once: the queue is cleared, so a second call with no new results in
        /// between returns an empty list.
        /// </summary>
        public List<Guid> GetLatestResult()
        {
            List<Guid> resultKeys = new List<Guid>();
            foreach (var result in latestImageResults)
            {
                resultKeys.Add(result.Id);
            }
            latestImageResults.Clear();
            return resultKeys;
        }

        /// <summary>
        /// Returns the first group with a matching mode string; when none matches, it returns false
        /// and sets group to null.
        /// </summary>
        internal bool TryGetChannelGroup(string veloxQuantificationModeString, out VeloxChannelGroup group)
        {
            group = channelGroupList.FirstOrDefault(o => o.VeloxQuantificationModeString == veloxQuantificationModeString);
            return group != null;
        }

        internal void AddChannelGroup(VeloxChannelGroup veloxChannelGroup)
        {
            // Duplicates are not checked, so a later group with the same mode string is never
            // found by TryGetChannelGroup.
            channelGroupList.Add(veloxChannelGroup);
        }
    }
}
