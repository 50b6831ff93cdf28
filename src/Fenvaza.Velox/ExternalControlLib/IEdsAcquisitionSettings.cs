/*
 * Embedded COM interface for EDS settings, extending IAcquisitionSettings. QuantificationModes
 * carries the QuantificationMode flags as a uint, which is how Start sets them.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ExternalControlLib
{
    [Guid("67F00AB3-00C9-463F-BE39-E91F2C006080")]
    [ComImport]
    [TypeIdentifier]
    public interface IEdsAcquisitionSettings : IAcquisitionSettings
    {
        [DispId(1610809344)]
        uint QuantificationModes { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1610809344)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(1610809344)] [param: In] set; }

    }
}
