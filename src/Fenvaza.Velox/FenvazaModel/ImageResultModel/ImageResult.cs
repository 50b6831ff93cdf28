/*
 * Model image result exposed through IImageResult. It is either filled in through its setters or
 * rebuilt from a SavableImageResult read back from history.
 */
using System;
using System.Collections.Generic;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Velox.HistoryTracking;

namespace Fenvaza.Velox.FenvazaModel.ImageResultModel
{
    public class ImageResult : IImageResult
    {
        public Guid Id { get; set; }
        public Guid ChannelId { get; set; }
        public IAcquisitionParameters AcquisitionParameters { get; set; }
        public string ImagePath { get; set; }
        public Dictionary<string, object> Metadata { get; set; }
        public string ResultHash { get; set; }
        public List<IResultFile> ExtraFiles { get; } = new List<IResultFile>();

        public ImageResult()
        {
        }

        /// <summary>
        /// Converts each serialized part into its model type. The metadata conversion throws on
        /// duplicate keys, and extra files are appended to the list created by the field
        /// initializer.
        /// </summary>
        public ImageResult(SavableImageResult savedResult)
        {
            Id = savedResult.Id;
            ChannelId = savedResult.ChannelId;
            AcquisitionParameters =
                new DatasetModel.AcquisitionParameters(savedResult.AcquisitionParameters);
            ImagePath = savedResult.ImagePath;
            Metadata = savedResult.Metadata.ToDictionary();
            ResultHash = savedResult.ResultHash;
            foreach (var extraFile in savedResult.ExtraFiles)
            {
                ExtraFiles.Add(new ResultsModel.ResultFile(extraFile.Name, extraFile.File));
            }
        }
    }
}
