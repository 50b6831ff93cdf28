/*
 * Embedded interop copy of the library's acquisition state: Idle is 0 and Busy is 1.
 */
using System.Runtime.InteropServices;

namespace ExternalControlLib
{
    [TypeIdentifier("14eeb928-f074-4b32-bd20-d6e90c45bf85", "ExternalControlLib.AcquisitionState")]
    public enum AcquisitionState
    {
        AcquisitionState_Idle,
        AcquisitionState_Busy
    }
}
