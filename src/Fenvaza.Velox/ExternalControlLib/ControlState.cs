/*
 * Embedded interop copy of the library's control state; its values 0 and 1 match the local
 * ControlState enum's numbers.
 */
using System.Runtime.InteropServices;

namespace ExternalControlLib
{
    [TypeIdentifier(
        "14eeb928-f074-4b32-bd20-d6e90c45bf85",
        "ExternalControlLib.ControlState")]
    public enum ControlState
    {
        ControlState_Unavailable,
        ControlState_Available
    }
}
