/*
 * Delegate for the library's progress event: the acquisition type and a progress fraction, the
 * same parameters ExternalControl_OnUpdate takes.
 */
using System.Runtime.InteropServices;

namespace ExternalControlLib
{
    [TypeIdentifier("14eeb928-f074-4b32-bd20-d6e90c45bf85", "ExternalControlLib._IExternalControlEvents_UpdateProgressEventHandler")]
    public delegate void _IExternalControlEvents_UpdateProgressEventHandler(
        [In] AcquisitionType AcquisitionType,
        [In] double progressFraction);
}
