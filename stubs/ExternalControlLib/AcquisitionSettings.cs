// Stand-in for the acquisition settings types of Velox's External Control type library (ExternalControlLib),
// which ships with Velox and is not available here.
using System.Collections.Generic;

namespace ExternalControlLib
{
    public interface IAcquisitionSettings
    {
    }

    public class EdsAcquisitionSettings : IEdsAcquisitionSettings
    {
        public uint QuantificationModes { get; set; }
    }

    public class AcquisitionSettingsCollection : List<IAcquisitionSettings>
    {
    }

    public class CustomFields : Dictionary<string, object>
    {
        public void Set(string name, object value)
        {
            this[name] = value;
        }
    }
}
