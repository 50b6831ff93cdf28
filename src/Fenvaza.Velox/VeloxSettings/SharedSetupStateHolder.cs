/*
 * Process-wide setup flag kept in a static property; it starts as false.
 */
namespace Fenvaza.Velox.VeloxSettings
{
    public static class SharedSetupStateHolder
    {
        public static bool IsSetup { get; set; }
    }
}
