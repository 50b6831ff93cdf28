/*
 * Holds the display and grouping details of one channel: its name, color, additive flag, free-form
 * metadata and optional channel group id. An instance can be restored from its saved form.
 * Equality compares these values rather than references, and the hash code is kept consistent with
 * that comparison.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Fenvaza.Velox.FenvazaModel.DatasetModel
{
    class ChannelMetadata : Interface.Dataset.IChannelMetadata
    {
        public string Name { get; set; }
        public Color Color { get; set; }
        public bool IsAdditive { get; set; }
        public Dictionary<string, object> Metadata { get; set; }
        public Guid? ChannelGroupGuid { get; set; }

        internal ChannelMetadata()
        {

        }

        internal ChannelMetadata(HistoryTracking.SavableChannelMetadata savedChannelMetadata)
        {
            Name = savedChannelMetadata.Name;
            Color = savedChannelMetadata.Color;
            Metadata = savedChannelMetadata.Metadata.ToDictionary();
            IsAdditive = savedChannelMetadata.IsAdditive;
            ChannelGroupGuid = savedChannelMetadata.ChannelGroupGuid;
        }

        public override bool Equals(object obj)
        {
            if (obj is ChannelMetadata other)
            {
                // Two Metadata dictionaries count as equal if they are the same reference, or if
                // both are non-null, have the same count, and every key/value pair in the other is
                // also in this one. For example, {a:1} and {a:1} match, but {a:1} and {a:2} do
                // not.
                return other.Name == Name && other.Color == Color 
                    && other.IsAdditive == IsAdditive && other.ChannelGroupGuid == ChannelGroupGuid
                    && (other.Metadata == Metadata || other.Metadata != null && Metadata != null
                        && other.Metadata.Count == Metadata.Count && !other.Metadata.Except(Metadata).Any());
            }
            // Any object that is not a ChannelMetadata falls back to reference equality.
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Only the Metadata count goes into the hash, not its contents, so two instances that
            // Equals treats as equal always hash the same.
            return Tuple.Create(Name, Color, IsAdditive, Metadata?.Count, ChannelGroupGuid).GetHashCode();
        }
    }
}
