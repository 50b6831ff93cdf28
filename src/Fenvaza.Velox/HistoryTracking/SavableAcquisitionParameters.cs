/*
 * Data-contract copy of an acquisition parameter set's three integers X, Y and Z, taken once at
 * construction so they can be written with the history.
 */
using Fenvaza.Interface.Dataset;
using System.Runtime.Serialization;

namespace Fenvaza.Velox.HistoryTracking
{
    [DataContract(IsReference = true)]
    [System.Serializable]
    public class SavableAcquisitionParameters
    {
        [DataMember]
        public int X { get; set; }

        [DataMember]
        public int Y { get; set; }

        [DataMember]
        public int Z { get; set; }

        public SavableAcquisitionParameters(IAcquisitionParameters acquisitionParameters)
        {
            this.X = acquisitionParameters.X;
            this.Y = acquisitionParameters.Y;
            this.Z = acquisitionParameters.Z;
        }
    }
}
