/*
 * Delegate for the library's acquisition error event: the acquisition type and an error
 * description, the same parameters ExternalControl_OnTerminated takes.
 */
using System.Runtime.InteropServices;

namespace ExternalControlLib
{
    [TypeIdentifier("14eeb928-f074-4b32-bd20-d6e90c45bf85", "ExternalControlLib._IExternalControlEvents_AcquisitionErrorEventHandler")]
    public delegate void _IExternalControlEvents_AcquisitionErrorEventHandler(
        [In] AcquisitionType AcquisitionType,
        [In, MarshalAs(UnmanagedType.BStr)] string description
    );
}
