/*
 * Imports LoadTypeLib from oleaut32; PreserveSig false turns a failing HRESULT into an exception
 * instead of a return value.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Fenvaza.Velox.External
{
    internal static class NativeMethods
    {
        [DllImport("oleaut32.dll", EntryPoint = "LoadTypeLib", PreserveSig = false)]
        public static extern ITypeLib LoadTypeLib([In, MarshalAs(UnmanagedType.LPWStr)] string typelib);
    }
}
