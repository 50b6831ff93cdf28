/*
 * Holds one process-wide IExternalControl. Current creates an ExternalControl on its first read,
 * and SetExternalControl replaces it; setting null makes the next read create a new one.
 */
using Fenvaza.Velox.External;

namespace Fenvaza.Velox.External
{
    public static class ExternalControlHolder
    {
        private static IExternalControl externalControl;
        public static IExternalControl Current => externalControl ?? (externalControl = new ExternalControl());

        public static void SetExternalControl(IExternalControl injectedExternalControl)
        {
            externalControl = injectedExternalControl;
        }
    }
}
