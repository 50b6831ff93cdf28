using System;
using System.Collections.Generic;
using System.Linq;
using Fenvaza.Velox.Services;
using Fenvaza.Velox.Services.SettingsService;

namespace Fenvaza.Velox.FenvazaModel.ResultsModel
{
    using Fenvaza = global::Fenvaza;

    public class Results : Fenvaza.Interface.Dataset.Results.IResults
    {
        public IEnumerable<Guid> ChannelList => channelList;

        List<Guid> channelList = new List<Guid>();
        List<Fenvaza.Interface.Dataset.Results.IImageResult> latestImageResults = new List<Fenvaza.Interface.Dataset.Results.IImageResult>();

        public Dictionary<Guid, IEnumerable<Fenvaza.Interface.Dataset.Results.IImageResult>> ImageResultsByChannelId { get; } = new Dictionary<Guid, IEnumerable<Fenvaza.Interface.Dataset.Results.IImageResult>>();
        public Dictionary<Guid, Fenvaza.Interface.Dataset.IChannelMetadata> ChannelMetadaByChannelId { get; } = new Dictionary<Guid, Fenvaza.Interface.Dataset.IChannelMetadata>();
        public List<Fenvaza.Interface.Dataset.Results.IResultFile> ExtraFiles { get; } = new List<Fenvaza.Interface.Dataset.Results.IResultFile>();

        public event EventHandler ChannelListChanged;

        public Fenvaza.Interface.Dataset.Results.IImageResult GetImageResult(Guid imageResultId)
        {
            foreach (IEnumerable<Fenvaza.Interface.Dataset.Results.IImageResult> imageResultLists in ImageResultsByChannelId.Values)
            {
                Fenvaza.Interface.Dataset.Results.IImageResult found = imageResultLists.FirstOrDefault(imgResult => imgResult.Id == imageResultId);
                if (found != null)
                    return found;
            }
            return null;
        }

        public event EventHandler<Interface.Dataset.Results.IImageResult> ImageResultAvailable;

        List<FenvazaModel.DatasetModel.VeloxChannelGroup> channelGroupList = new List<DatasetModel.VeloxChannelGroup>();

        public IEnumerable<Interface.Dataset.Results.IChannelGroup> ChannelGroupList => channelGroupList;


        public Results()
        {
            // add defaults
            channelGroupList.Add(new DatasetModel.VeloxChannelGroup("int", "Int"));
            channelGroupList.Add(new DatasetModel.VeloxChannelGroup("net", "Net"));
            channelGroupList.Add(new DatasetModel.VeloxChannelGroup("wt%", "Wt"));
            channelGroupList.Add(new DatasetModel.VeloxChannelGroup("at%", "At"));
        }

        public Results(HistoryTracking.SavableResults savedResults)
        {
            channelList = savedResults.ChannelList.ToList();
            channelGroupList = CreateChannelGroupList(savedResults.ChannelGroupList);
            ImageResultsByChannelId = savedResults.GetImageResultsDictionary();
            ChannelMetadaByChannelId = savedResults.GetChannelMetaDataDictionary();
        }

        List<FenvazaModel.DatasetModel.VeloxChannelGroup> CreateChannelGroupList(IEnumerable<Interface.Dataset.Results.IChannelGroup> channelGroupList)
        {
            List<FenvazaModel.DatasetModel.VeloxChannelGroup> returnList = new List<DatasetModel.VeloxChannelGroup>();
            foreach (Interface.Dataset.Results.IChannelGroup group in channelGroupList)
            {
                returnList.Add(new DatasetModel.VeloxChannelGroup(group as HistoryTracking.SavableVeloxChannelGroup));
            }
            return returnList;
        }

        public bool DoesChannelExist(string channelName)
        {
            foreach (var entry in ChannelMetadaByChannelId)
            {
                if (entry.Value.Name.Equals(channelName))
                    return true;
            }
            return false;
        }

        public bool DoesChannelHaveResult(string channelName)
        {
            foreach (var entry in ChannelMetadaByChannelId)
            {
                if (entry.Value.Name.Equals(channelName))
                    return ImageResultsByChannelId.ContainsKey(entry.Key);
            }

            return false;
        }

        public Guid GetChannelIdByChannelName(string channelName)
        {
            foreach (var entry in ChannelMetadaByChannelId)
            {
                if (entry.Value.Name.Equals(channelName))
                    return entry.Key;
            }

            return Guid.Empty;
        }

        public void AddChannel(Guid channelId, Interface.Dataset.IChannelMetadata metadata)
        {
            if (channelList.Contains(channelId))
                return;

            channelList.Add(channelId);
            ChannelMetadaByChannelId.Add(channelId, metadata);

            FenvazaModel.LoggerModel.Log.Info($"Channel '{metadata.Name}' added to results");

            ChannelListChanged?.Invoke(this, EventArgs.Empty);
        }

        public void AddImageResults(Guid channelId, ImageResultModel.ImageResult results)
        {
            if (ImageResultsByChannelId.ContainsKey(channelId))
            {
                List<Interface.Dataset.Results.IImageResult> imageResultsList = ImageResultsByChannelId[channelId].ToList();
                imageResultsList.Add(results);
                ImageResultsByChannelId[channelId] = imageResultsList;
            }
            else
            {
                ImageResultsByChannelId[channelId] = new List<Interface.Dataset.Results.IImageResult>() { results };
            }

            ConvertTo16bit1Channel(results);

            latestImageResults.Add(results);
            FenvazaModel.LoggerModel.Log.Info($"Image results added for channel {channelId}");

            ImageResultAvailable?.Invoke(this, results);
        }

        private void ConvertTo16bit1Channel(ImageResultModel.ImageResult result)
        {
            // Convert to 16 bit 1 channel.
            string outputPath;
            using (var image = OpenCvSharp.Cv2.ImRead(result.ImagePath, OpenCvSharp.ImreadModes.AnyDepth))
            {
                double scalingFactor = DetermineScalingFactor(result);

                Velox.FenvazaModel.LoggerModel.Log.Info($"Converting image {result.ImagePath} to 16CU1 and scaling bit depth by {scalingFactor}");
                image.ConvertTo(image, OpenCvSharp.MatType.CV_16UC1, scalingFactor);

                string directory = System.IO.Path.GetDirectoryName(result.ImagePath);
                string ext = System.IO.Path.GetExtension(result.ImagePath);
                string filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(result.ImagePath);
                outputPath = System.IO.Path.Combine(directory, filenameWithoutExtension + " normalized" + ext);

                image.SaveImage(outputPath, new OpenCvSharp.ImageEncodingParam[] { new OpenCvSharp.ImageEncodingParam(OpenCvSharp.ImwriteFlags.TiffCompression, (int)Fenvaza.Utils.TiffCompressionConfig.AnalyticTiffCompressOption) });
            }

            try
            {
                bool success = Fenvaza.Utils.FenvazaUtilities.CopyVeloxTiffTags(result.ImagePath, outputPath);
                var successString = success ? "successfully" : "failed";
                FenvazaModel.LoggerModel.Log.Info($"Copy Velox TiffTags {successString}.");
            }
            catch (Exception ex)
            {
                FenvazaModel.LoggerModel.Log.Warn($"Parsing Tiff Tags failed. This is optional, Acquisition continues without the tags", ex);
            }

            result.ImagePath = outputPath;
        }

        ISettingsService SettingsService
        {
            get
            {
                return FenvazaServices.GetService<ISettingsService>();
            }
        }
        private double DetermineScalingFactor(FenvazaModel.ImageResultModel.ImageResult result)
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
                            var bitDepth = tiff.GetField(BitMiracle.LibTiff.Classic.TiffTag.BITSPERSAMPLE)[0].ToInt();    
                            if (bitDepth != 16)
                                scalingFactor = SettingsService.Settings.IntPostFilteredQuantificationBitDepthScaleFactor;
                            
                        }
                        break;
                    default:
                        scalingFactor = 1.0;
                        break;
                }
                Velox.FenvazaModel.LoggerModel.Log.Info($"Image QuantificationMode is {(string)result.Metadata["QuantificationMode"]}. Settings scaling factor to {scalingFactor}");
            }

            return scalingFactor;
        }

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

        internal bool TryGetChannelGroup(string veloxQuantificationModeString, out FenvazaModel.DatasetModel.VeloxChannelGroup group)
        {
            group = channelGroupList.FirstOrDefault(o => o.VeloxQuantificationModeString == veloxQuantificationModeString);
            return group != null;
        }

        internal void AddChannelGroup(FenvazaModel.DatasetModel.VeloxChannelGroup veloxChannelGroup)
        {
            channelGroupList.Add(veloxChannelGroup);
        }
    }
}
