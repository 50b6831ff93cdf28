/*
 * Embedded COM interface of the external control library, matched by its GUID, with each member
 * bound to its DispId. A failing HRESULT from a call surfaces as an exception, which
 * ExternalControl catches in each method. Every acquisition call names the AcquisitionType it acts
 * on. AcquisitionTime also takes a settings collection, which ExternalControl passes as null.
 * StartAcquisitionEx takes the settings, the custom fields, and the experiment path, name and
 * output type name as BSTR strings. AcquisitionImageSize returns an unsigned array that
 * GetResolution passes back unchanged.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ExternalControlLib
{
    [Guid("FEC494A6-E952-43B8-974E-D18AACEF8761")]
    [ComImport]
    [TypeIdentifier]
    public interface IExternalControl
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        ControlState ControlState();

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void StopAcquisition([In] AcquisitionType AcquisitionType);

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AbortAcquisition([In] AcquisitionType AcquisitionType);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        AcquisitionState AcquisitionState([In] AcquisitionType AcquisitionType);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        double AcquisitionTime([In] AcquisitionType AcquisitionType, [In, MarshalAs(UnmanagedType.Interface)] AcquisitionSettingsCollection pIAcquisitionSettingsCollection);

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void FinalizeExperiment([In] AcquisitionType AcquisitionType);

        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void StartAcquisitionEx([In] AcquisitionType AcquisitionType, [In, MarshalAs(UnmanagedType.Interface)] AcquisitionSettingsCollection pIAcquisitionSettingsCollection, [In, MarshalAs(UnmanagedType.Interface)] CustomFields pCustomFields, [In, MarshalAs(UnmanagedType.BStr)] string experimentPath, [In, MarshalAs(UnmanagedType.BStr)] string experimentName, [In, MarshalAs(UnmanagedType.BStr)] string experimentOutputTypeName);

        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint[] AcquisitionImageSize();
    }
}
