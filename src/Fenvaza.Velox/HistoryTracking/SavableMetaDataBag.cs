/*
 * Stores a string-to-object dictionary as a list of key/value entries for serialization, and
 * rebuilds the dictionary on demand.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fenvaza.Velox.HistoryTracking
{
    [Serializable]
    [DataContract(IsReference = true)]
    public class SavableMetaData
    {
        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public object Value { get; set; }

        public SavableMetaData(string key, Object value)
        {
            Key = key;
            Value = value;
        }

    }

    [Serializable]
    [DataContract(IsReference = true)]
    public class SavableMetaDataBag
    {
        [DataMember]
        public List<SavableMetaData> Bag { get; set; }
        /// <summary>
        /// Entries follow the dictionary's enumeration order. A null dictionary argument throws
        /// when the loop starts.
        /// </summary>
        public SavableMetaDataBag(Dictionary<string, object> bag)
        {
            Bag = new List<SavableMetaData>();
            foreach (KeyValuePair<string, object> metaData in bag)
            {
                Bag.Add(new SavableMetaData(metaData.Key, metaData.Value));
            }
        }

        /// <summary>
        /// Uses Add, so two entries with the same key, or a null key, throw ArgumentException or
        /// ArgumentNullException instead of one value overwriting the other.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> bag = new Dictionary<string, object>();
            foreach (var metaData in Bag)
            {
                bag.Add(metaData.Key,metaData.Value);
            }

            return bag;
        }
    }
}
