using System.Runtime.InteropServices;

namespace ExternalControlLib
{
    /// <summary>
    /// Embedded interop copy of the library's acquisition types, numbered from 0; ExternalControl
    /// sets its field to Stem_Eds_Raster, value 3.
    /// </summary>
    [TypeIdentifier("14eeb928-f074-4b32-bd20-d6e90c45bf85", "ExternalControlLib.AcquisitionType")]
    public enum AcquisitionType
    {
        AcquisitionType_Stem_Raster,
        AcquisitionType_Stem_Line,
        AcquisitionType_Eds_Point,
        AcquisitionType_Stem_Eds_Raster,
        AcquisitionType_Stem_Eds_Line
    }
}
