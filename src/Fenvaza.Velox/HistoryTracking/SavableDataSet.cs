/*
 * Flat snapshot of a dataset for the history file: id, setup state, the setup and acquire flags
 * with their hints, and nested snapshots of the results and the acquisition reporter. Everything
 * is copied eagerly in the constructor, and HistoryManager.LoadState later builds Dataset objects
 * back from these snapshots.
 */
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Dataset.AcquisitionReporter;
using System;
using System.Runtime.Serialization;

namespace Fenvaza.Velox.HistoryTracking
{
    [DataContract(IsReference = true)]
    [System.Serializable]
    public class SavableDataSet
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public SetupState State { get; set; }

        [DataMember]
        public bool CanSetup { get; set; }

        [DataMember]
        public string SetupHint { get; set; }

        [DataMember]
        public bool CanAcquire { get; set; }

        [DataMember]
        public string CanAcquireHint { get; set; }

        [DataMember]
        public SavableResults Results { get; set; }

        [DataMember]
        public SavableAcquisitionReporter Reporter { get; set; }

        public SavableDataSet(IDataset dataSet)
        {
            this.Id = dataSet.Id;
            this.State = dataSet.State;
            this.CanSetup = dataSet.CanSetup;
            this.SetupHint = dataSet.SetupHint;
            this.CanAcquire = dataSet.CanAcquire;
            this.CanAcquireHint = dataSet.CanAcquireHint;
            this.Results = new SavableResults(dataSet.Results);
            // A null AcquisitionReporter makes the SavableAcquisitionReporter constructor throw
            // NullReferenceException, which stops the whole history save.
            this.Reporter = new SavableAcquisitionReporter(dataSet.AcquisitionReporter);
        }
    }
}
