/*
 * Root object of the history XML, the list of dataset snapshots; the constructor wraps each given
 * dataset in a SavableDataSet, in input order.
 */
using Fenvaza.Interface.Dataset;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fenvaza.Velox.HistoryTracking
{
    [DataContract(IsReference = true)]
    [System.Serializable]
    public class DataHistory
    {
        [DataMember]
        public List<SavableDataSet> DataSets { get; set; }

        public DataHistory(List<IDataset> data)
        {
            DataSets = new List<SavableDataSet>();
            foreach (IDataset d in data)
            {
                DataSets.Add(new SavableDataSet(d));
            }
        }
    }
}
