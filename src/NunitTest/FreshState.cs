using Fenvaza.Velox.External;
using Fenvaza.Velox.VeloxSettings;
using System.IO;

namespace Fenvaza.Interface
{
    public abstract partial class FenvazaTestBase
    {
        // The plug-in keeps its connection, the shared setup state and its history across instances.
        partial void StartFresh()
        {
            ExternalControlHolder.SetExternalControl(null);
            SharedSetupStateHolder.IsSetup = false;
            // File.Delete does not throw when the history file is already gone.
            File.Delete(Settings.HistoryDataFile);
        }
    }
}
