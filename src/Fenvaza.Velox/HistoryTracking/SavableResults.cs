/*
 * Serializable snapshot of an IResults holding channel ids, channel groups, image results and
 * channel metadata, with methods that rebuild the dictionaries the model uses. The image-result
 * and metadata dictionaries are flattened into lists. Each entry stores its own channel id, so the
 * Get methods regroup by those stored ids rather than by list position. Every channel group must
 * be a VeloxChannelGroup, or building the snapshot throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.Results;
using Fenvaza.Velox.FenvazaModel.DatasetModel;
using Fenvaza.Velox.FenvazaModel.ImageResultModel;

namespace Fenvaza.Velox.HistoryTracking
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class SavableResults
    {
        /// <summary>
        /// Holds the enumerable instance that results.ChannelList returned.
        /// </summary>
        [DataMember] public IEnumerable<Guid> ChannelList { get; set; }
        [DataMember] public List<IEnumerable<SavableImageResult>> ImageResultsByChannelId { get; set; }
        [DataMember] public List<SavableChannelMetadata> ChannelMetadaByChannelId { get; set; }
        [DataMember] public IEnumerable<SavableVeloxChannelGroup> ChannelGroupList { get; set; }

        public SavableResults(IResults results)
        {
            ChannelList = results.ChannelList;
            ChannelGroupList = CreateSavableChannelGroupList(results.ChannelGroupList);
            ImageResultsByChannelId = new List<IEnumerable<SavableImageResult>>();
            // Only the value lists are kept, and the dictionary keys are dropped here. On reload
            // they are recovered from each result's ChannelId.
            foreach (var imageResultsByChannel in results.ImageResultsByChannelId)
            {
                List<SavableImageResult> savableImageResultsByChannel = new List<SavableImageResult>();
                foreach (var imageResult in imageResultsByChannel.Value)
                {
                    savableImageResultsByChannel.Add(new SavableImageResult(imageResult));
                }

                ImageResultsByChannelId.Add(savableImageResultsByChannel);
            }

            ChannelMetadaByChannelId = new List<SavableChannelMetadata>();
            foreach (var kvp in results.ChannelMetadaByChannelId)
            {
                ChannelMetadaByChannelId.Add(new SavableChannelMetadata(kvp.Key, kvp.Value));
            }
        }

        /// <summary>
        /// Throws ArgumentException from SavableVeloxChannelGroup at the first group that is not a
        /// VeloxChannelGroup, which aborts the whole SavableResults constructor.
        /// </summary>
        private IEnumerable<SavableVeloxChannelGroup> CreateSavableChannelGroupList(
            IEnumerable<IChannelGroup> channelGroupList)
        {
            List<SavableVeloxChannelGroup> groupList = new List<SavableVeloxChannelGroup>();
            foreach (IChannelGroup channelGroup in channelGroupList)
            {
                groupList.Add(new SavableVeloxChannelGroup(channelGroup));
            }

            return groupList;
        }

        /// <summary>
        /// Regroups by each result's own ChannelId. For example, lists [[a(ch1), b(ch1)], [c(ch2)]]
        /// give {ch1: [a, b], ch2: [c]}. A channel whose list was empty gets no key. Each append
        /// copies the existing sequence with ToList and then replaces the entry.
        /// </summary>
        public Dictionary<Guid, IEnumerable<IImageResult>> GetImageResultsDictionary()
        {
            Dictionary<Guid, IEnumerable<IImageResult>> imageResultsByChannelId =
                new Dictionary<Guid, IEnumerable<IImageResult>>();
            foreach (IEnumerable<SavableImageResult> imageResultsByChannel in ImageResultsByChannelId)
            {
                foreach (SavableImageResult imageResult in imageResultsByChannel)
                {
                    Guid channelId = imageResult.ChannelId;
                    if (imageResultsByChannelId.ContainsKey(channelId))
                    {
                        List<IImageResult> imageResults = imageResultsByChannelId[channelId].ToList();
                        imageResults.Add(new ImageResult(imageResult));
                        imageResultsByChannelId[channelId] = imageResults;
                    }
                    else
                    {
                        IEnumerable<IImageResult> imageResults =
                            new List<ImageResult>() {new ImageResult(imageResult)};
                        imageResultsByChannelId.Add(imageResult.ChannelId, imageResults);
                    }
                }
            }

            return imageResultsByChannelId;
        }

        /// <summary>
        /// Keys come from each entry's ChannelId, and Dictionary.Add throws if two entries share
        /// one.
        /// </summary>
        public Dictionary<Guid, IChannelMetadata> GetChannelMetaDataDictionary()
        {
            Dictionary<Guid, IChannelMetadata> dict = new Dictionary<Guid, IChannelMetadata>();
            foreach (var channelMeta in ChannelMetadaByChannelId)
            {
                dict.Add(channelMeta.ChannelId, new ChannelMetadata(channelMeta));
            }

            return dict;
        }
    }

    [Serializable]
    [DataContract(IsReference = true)]
    public class SavableVeloxChannelGroup : IChannelGroup
    {

        /// <summary>
        /// Copies the display name, Guid and quantification mode string from a VeloxChannelGroup,
        /// and rejects any other IChannelGroup implementation with ArgumentException.
        /// </summary>
        public SavableVeloxChannelGroup(IChannelGroup source)
        {
            if (source is VeloxChannelGroup veloxChannelGroup)
            {
                DisplayName = veloxChannelGroup.DisplayName;
                Guid = veloxChannelGroup.Guid;
                VeloxQuantificationModeString = veloxChannelGroup.VeloxQuantificationModeString;
                return;
            }

            throw new ArgumentException("Can only work with VeloxChannelGroup", nameof(source));
        }

        [DataMember] public string DisplayName { get; set; }
        [DataMember] public Guid Guid { get; set; }
        [DataMember] public string VeloxQuantificationModeString { get; set; }
    }
}
