/*
 * Serializable snapshot of an IImageResult, with nested parameters, metadata and extra files
 * converted into their own savable types. ImageResult has the matching constructor that turns it
 * back into a model object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.Results;

namespace Fenvaza.Velox.HistoryTracking
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class SavableImageResult
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public Guid ChannelId { get; set; }
        [DataMember]
        public SavableAcquisitionParameters AcquisitionParameters { get; set; }
        [DataMember]
        public string ImagePath { get; set; }
        [DataMember]
        public SavableMetaDataBag Metadata { get; set; }
        [DataMember]
        public string ResultHash { get; set; }
        /// <summary>
        /// A field rather than a property, but still serialized because it carries DataMember.
        /// </summary>
        [DataMember] public List<SavableResultFile> ExtraFiles = new List<SavableResultFile>();

        /// <summary>
        /// Scalar fields are copied directly and each nested part is wrapped. The metadata
        /// dictionary becomes a list of key/value entries inside a SavableMetaDataBag.
        /// </summary>
        public SavableImageResult(IImageResult imageResult)
        {
            Id = imageResult.Id;
            ChannelId = imageResult.ChannelId;
            AcquisitionParameters = new SavableAcquisitionParameters(imageResult.AcquisitionParameters);
            ImagePath = imageResult.ImagePath;
            Metadata = new SavableMetaDataBag(imageResult.Metadata);
            ResultHash = imageResult.ResultHash;
            foreach (IResultFile resultFile in imageResult.ExtraFiles)
            {
                ExtraFiles.Add(new SavableResultFile(resultFile));
            }
        }
    }
}
