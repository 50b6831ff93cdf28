/*
 * Serializable snapshot of one channel's metadata: name, color, additive flag, optional group id
 * and the metadata bag, under a channel id supplied by the caller. The constructor copies every
 * value at once, so the snapshot does not follow later changes.
 */
using Fenvaza.Interface.Dataset;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Fenvaza.Velox.HistoryTracking
{
    [DataContract(IsReference = true)]
    [System.Serializable]
    public class SavableChannelMetadata
    {
        [DataMember]
        public Guid ChannelId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Color Color { get; set; }

        [DataMember]
        public SavableMetaDataBag Metadata { get; set; }

        [DataMember]
        public Boolean IsAdditive { get; set; }

        [DataMember]
        public Guid? ChannelGroupGuid { get; set; }

        public SavableChannelMetadata(Guid channelGuid, IChannelMetadata channelMetadata)
        {
            this.ChannelId = channelGuid;
            this.Name = channelMetadata.Name;
            this.Color = channelMetadata.Color;
            // The cast requires the metadata to be an actual Dictionary<string, object>; any other
            // implementation throws InvalidCastException here.
            this.Metadata = new SavableMetaDataBag((Dictionary<string, object>) channelMetadata.Metadata);
            this.IsAdditive = channelMetadata.IsAdditive;
            this.ChannelGroupGuid = channelMetadata.ChannelGroupGuid;
        }
    }
}
