/*
 * Snapshot of an acquisition reporter: its state, estimated total time, estimated time left and
 * description, copied once in the constructor into data members for the history file. Later
 * changes to the reporter do not reach the copy, and a null reporter throws
 * NullReferenceException.
 */
using System;
using System.Runtime.Serialization;
using Fenvaza.Interface.Dataset.AcquisitionReporter;

namespace Fenvaza.Velox.HistoryTracking
{
    [DataContract(IsReference = true)]
    [System.Serializable]
    public class SavableAcquisitionReporter
    {
        [DataMember]
        public AcquisitionState AcquisitionState { get; set; }

        [DataMember]
        public TimeSpan EstimatedTime { get; set; }

        [DataMember]
        public TimeSpan EstimatedTimeLeft { get; set; }

        [DataMember]
        public string Description { get; set; }

        public SavableAcquisitionReporter(IAcquisitionReporter reporter)
        {
            this.AcquisitionState = reporter.AcquisitionState;
            this.EstimatedTime = reporter.EstimatedTime;
            this.EstimatedTimeLeft = reporter.EstimatedTimeLeft;
            this.Description = reporter.Description;
        }
    }
}
