/*
 * Drives a COM external-control library to run a STEM EDS raster acquisition. Start sends
 * quantification settings and stage coordinates, Stop, Abort and FinalizeExperiment forward to the
 * library, and the getters query time, state, control state and image size. Each of these
 * library-facing methods first needs a non-null library object and the connected flag, and throws
 * otherwise. The state shared between methods is m_userdata, the caller's token for the current
 * acquisition, and acquisitionState, a local status. The callback handlers copy the token into
 * event args, clear it and raise Terminated, Finished or Update, so callbacks that arrive while no
 * token is held are ignored.
 */
using System;
using System.Runtime.InteropServices;
using ExternalControlLib;
using Fenvaza.Interface.Dataset;
using Fenvaza.Interface.Exceptions;
using Fenvaza.Velox.FenvazaModel;
using Microsoft.Win32;
using AcquisitionReporter = Fenvaza.Interface.Dataset.AcquisitionReporter;
using LoggerModel = Fenvaza.Velox.FenvazaModel.LoggerModel;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace Fenvaza.Velox.External
{
    public partial class ExternalControl : IExternalControl
    {
        /// <summary>
        /// Every guard and IsConnected need both this flag and a non-null library object; a failed
        /// control-state or resolution query clears both.
        /// </summary>
        private bool m_connected;
        private ExternalControlLib.ExternalControl m_externalAccessControl = null;

        /// <summary>
        /// Caller's token for the running acquisition, set by Start and cleared when it terminates
        /// or finishes; null means no tracked acquisition, and then the callback handlers do
        /// nothing.
        /// </summary>
        private object m_userdata = null;

        public bool IsConnected()
        {
            return m_externalAccessControl != null && m_connected;
        }

        /// <summary>
        /// Every library call in this class passes this type, so all of them act on the STEM EDS
        /// raster acquisition.
        /// </summary>
        private ExternalControlLib.AcquisitionType m_acquisitionType = ExternalControlLib.AcquisitionType.AcquisitionType_Stem_Eds_Raster;

        /// <summary>
        /// Returns true once the library accepts the start. On failure it raises Terminated itself,
        /// resets the token and state, and then throws a FenvazaException.
        /// </summary>
        public bool Start(string experimentPath, string experimentName, QuantificationMode quantificationModes, double x, double y, double z, object userdata)
        {
            if (m_externalAccessControl == null || !m_connected)
            {
                throw new Exception("Unable to start acquisition because we are not connected");
            }

            try
            {
                LoggerModel.Log.Info("Starting acquisition");

                // Token, start time and state are set before the library call, so a callback fired
                // during or right after StartAcquisitionEx finds the token instead of returning
                // early.
                m_userdata = userdata;
                m_startTime = DateTime.Now;
                acquisitionState = AcquisitionReporter.AcquisitionState.Going;

                var acquisitionSettingsCollection = new AcquisitionSettingsCollection();
                var edsAcquisitionSettings = new EdsAcquisitionSettings();
                // Flags pass through as their raw bits, e.g. Integrated | AtomicPercent = 0x1 |
                // 0x8 = 9.
                edsAcquisitionSettings.QuantificationModes = (uint)quantificationModes;

                acquisitionSettingsCollection.Add(edsAcquisitionSettings);

                var customFields = new CustomFields();
                // Stage coordinates reach the library as named custom fields, not as method
                // arguments.
                customFields.Set("Stage.MapsX", x);
                customFields.Set("Stage.MapsY", y);
                customFields.Set("Stage.MapsZ", z);

                var exptype = "tiff16";

                m_externalAccessControl.StartAcquisitionEx(m_acquisitionType, acquisitionSettingsCollection, customFields, experimentPath, experimentName, exptype);
            }
            catch (Exception ee)
            {

                LoggerModel.Log.Error("Error while acquiring EDS data with Velox: ", ee);
                
                // Mirrors ExternalControl_OnTerminated: the token is copied into the args before
                // it is cleared, so subscribers can still match the failure to their request;
                // Reason and AcquisitionType are left unset.
                var args = new TerminatedEventArgs
                {
                    Userdata = m_userdata,
                };

                m_userdata = null;
                acquisitionState = AcquisitionReporter.AcquisitionState.Standby;

                Terminated?.Invoke(this, args);

                string reason = "Internal error.";
                // Refines the message only when the detector reports Unavailable. Any error here
                // is swallowed, including the not-connected exception and a control-state failure
                // that drops the connection, so "Internal error." is kept.
                try
                {
                    if (GetControlState() == ControlState.Unavailable)
                    {
                        reason = "Detector is not selected.";
                    }
                }catch
                {
                }
                
                throw new FenvazaException("Error while acquiring EDS data with Velox: " + reason);
            }
            return true;
        }

        /// <summary>
        /// Library errors are only logged, and acquisitionState is not changed here.
        /// </summary>
        public void Stop()
        {
            if (m_externalAccessControl == null || !m_connected)
            {
                throw new Exception("Unable to stop acquisition because we are not connected");
            }

            try
            {
                m_externalAccessControl.StopAcquisition(m_acquisitionType);
            }
            catch (Exception ee)
            {
                LoggerModel.Log.Info("Error stopping acquisition: " + ee.Message);
            }
        }

        /// <summary>
        /// State is Aborting during the call and Standby after it. On failure it becomes
        /// AbortFailure and only a generic FenvazaException is thrown; the library's message goes
        /// to the log. The token is not cleared here.
        /// </summary>
        public void Abort()
        {
            if (m_externalAccessControl == null || !m_connected)
            {
                throw new Exception("Unable to abort acquisition because we are not connected");
            }

            try
            {
                acquisitionState = AcquisitionReporter.AcquisitionState.Aborting;
                m_externalAccessControl.AbortAcquisition(m_acquisitionType);
                acquisitionState = AcquisitionReporter.AcquisitionState.Standby;
            }
            catch (Exception ee)
            {
                acquisitionState = AcquisitionReporter.AcquisitionState.AbortFailure;
                LoggerModel.Log.Info("Error aborting acquisition: " + ee.Message);

                throw new FenvazaException("Error aborting acquisition.");
            }
        }

        /// <summary>
        /// Library failures are logged and rethrown as a FenvazaException without the original
        /// message.
        /// </summary>
        public void FinalizeExperiment()
        {
            if (m_externalAccessControl == null || !m_connected)
            {
                throw new Exception("Unable to finalize the experiment because we are not connected");
            }

            try
            {
                m_externalAccessControl.FinalizeExperiment(m_acquisitionType);
            }
            catch (Exception ee)
            {
                LoggerModel.Log.Info("Error finalizing acquisition: " + ee.Message);
                throw new FenvazaException("Error finalizing acquisition.");
            }
        }

        /// <summary>
        /// Passes no settings collection and returns 0 when the library call fails, so a failure
        /// reads the same as a zero time.
        /// </summary>
        public double GetAcquisitionTime()
        {
            if (m_externalAccessControl == null || !m_connected)
            {
                throw new Exception("Unable to get acquisition time because we are not connected");
            }

            double dwellTime = 0;
            try
            {
                dwellTime = m_externalAccessControl.AcquisitionTime(m_acquisitionType, null);

            }
            catch (Exception ee)
            {
                LoggerModel.Log.Info("Error retrieving acquisition time: " + ee.Message);
            }
            return dwellTime;
        }

        /// <summary>
        /// Falls back to Idle when the library call fails, so a failure looks the same as an idle
        /// acquisition.
        /// </summary>
        public AcquisitionState GetAcquisitionState()
        {
            if (m_externalAccessControl == null || !m_connected)
            {
                throw new Exception("Unable to get acquisition state because we are not connected");
            }

            var state = AcquisitionState.AcquisitionState_Idle;
            try
            {
                state = m_externalAccessControl.AcquisitionState(m_acquisitionType);
            }
            catch (Exception ee)
            {
                LoggerModel.Log.Info("Error retrieving acquisition state: " + ee.Message);
            }
            return state;
        }

        /// <summary>
        /// On a library failure it drops the library object and the flag before rethrowing, so
        /// every later guarded call throws "not connected".
        /// </summary>
        public Velox.External.ControlState GetControlState()
        {
            if (m_externalAccessControl == null || !m_connected)
            {
                throw new Exception("Unable to get control state because we are not connected");
            }

            var controlState = ExternalControlLib.ControlState.ControlState_Unavailable;
            try
            {
                controlState = m_externalAccessControl.ControlState();
            }
            catch (Exception ee)
            {
                m_externalAccessControl = null;
                m_connected = false;
                LoggerModel.Log.Info("Error retrieving control state: " + ee.Message);
                throw;
            }
            // The cast relies on equal numbers: ControlState_Unavailable 0 becomes Unavailable 0,
            // and ControlState_Available 1 becomes Available 1.
            return (Velox.External.ControlState)controlState;
        }

        /// <summary>
        /// Scans the uninstall entries under an HKLM key and returns the InstallLocation of the
        /// first entry whose DisplayName starts with the product prefix. It returns "" when the key
        /// is missing, when nothing matches, or when the match has no InstallLocation, because a
        /// null path falls through to ?? "".
        /// </summary>
        private string GetVeloxPath(string key)
        {
            using (var uninstallKey = Registry.LocalMachine.OpenSubKey(key))
            {
                if (uninstallKey == null)
                    return "";
                var subkeyNames = uninstallKey.GetSubKeyNames();
                string displayName;
                string veloxInstallPath = "";
                foreach (var subkeyName in subkeyNames)
                {
                    using (var subkey = uninstallKey.OpenSubKey(subkeyName))
                    {
                        displayName = subkey?.GetValue("DisplayName")?.ToString();
                        if (displayName != null && displayName.StartsWith("Thermo Scientific Velox"))
                        {   // Found
                            veloxInstallPath = subkey.GetValue("InstallLocation")?.ToString();
                            break;
                        }
                    }
                }
                return veloxInstallPath ?? "";
            }
        }

        /// <summary>
        /// Before calling AcquisitionImageSize it checks that the installed type library declares a
        /// member of that name on IExternalControl. It returns null when no install path, interface
        /// or member is found.
        /// </summary>
        public uint[] GetResolution()
        {
            if (m_externalAccessControl == null || !m_connected)
            {
                throw new Exception("Unable to get resolution because we are not connected");
            }

            uint[] resolution = null;

            // The WOW6432Node view is searched first, and the native uninstall key only when that
            // finds nothing.
            var veloxInstallPath = GetVeloxPath("SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");

            if (veloxInstallPath == "")
                veloxInstallPath = GetVeloxPath("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");

            if (veloxInstallPath == "")
                return resolution;

            // Get hidden members
            ComTypes.ITypeLib typelib = NativeMethods.LoadTypeLib(veloxInstallPath + "\\ExternalControl.tlb");

           
            var count = typelib.GetTypeInfoCount();
            for (var i = 0; i < count; i++)
            {
                // The interface is found by its type name alone.
                typelib.GetDocumentation(i, out var pBstrName, out var pBstrDocString, out var pdwHelpContext, out var pbstrHelpFile);
                if (pBstrName == "IExternalControl")
                {
                    typelib.GetTypeInfo(i, out var pTypeInfo);

                    if (pTypeInfo == null)
                        break;

                    pTypeInfo.GetTypeAttr(out var pTypeAttr);

                    if (pTypeAttr == IntPtr.Zero)
                        break; // no TypeAttr could be retrieved

                    // The TYPEATTR is copied into managed memory before the native block is
                    // released, so ta stays valid after ReleaseTypeAttr.
                    var ta = (ComTypes.TYPEATTR)Marshal.PtrToStructure(pTypeAttr, typeof(ComTypes.TYPEATTR));
                    pTypeInfo.ReleaseTypeAttr(pTypeAttr);
                    var names = new string[1];
                    // Calls GetNames with values 1 through cFuncs - 7 and stops at the first one
                    // named AcquisitionImageSize; with cFuncs 10, it checks 1, 2 and 3.
                    for (int f = 1; f <= ta.cFuncs - 7; f++)
                    {
                        pTypeInfo.GetNames(f, names, 1, out var pcNames);
                        if (pcNames > 0 && names[0] == "AcquisitionImageSize")
                        {
                            try
                            {
                                resolution = m_externalAccessControl.AcquisitionImageSize();
                            }
                            catch (Exception ee)
                            {
                                // As in GetControlState, a failing call drops the connection
                                // before rethrowing.
                                m_externalAccessControl = null;
                                m_connected = false;
                                LoggerModel.Log.Info("Error retrieving resolution: " + ee.Message);
                                throw;
                            }

                            break;
                        }
                    }
                    // Only the first interface named IExternalControl is examined, whether or not
                    // the member was found.
                    break;
                }
            }

            return resolution;
        }

        /// <summary>
        /// Reads only the local state and does not query the library.
        /// </summary>
        public bool IsAcquiring()
        {
            return acquisitionState == AcquisitionReporter.AcquisitionState.Going;
        }

        /// <summary>
        /// True only while Going, with a token that is a Userdata whose datasetId equals
        /// dataset.Id; the cast expects Start to have been given a Userdata.
        /// </summary>
        public bool IsCurrentDatasetAcquiring(IDataset dataset)
        {
            if (m_userdata == null || acquisitionState != AcquisitionReporter.AcquisitionState.Going)
                return false;

            var datasetId = ((Userdata)m_userdata).datasetId;
            return dataset.Id == datasetId;
        }

        /// <summary>
        /// Only raises SetupStateChanged with the id; there is no library call.
        /// </summary>
        public void Setup(Guid datasetId)
        {
            SetupStateChanged?.Invoke(this, datasetId);
        }

        public event EventHandler<Guid> SetupStateChanged;
        public event EventHandler<TerminatedEventArgs> Terminated;
        public event EventHandler<FinishedEventArgs> Finished;
        public event EventHandler<UpdateEventArgs> Update;

        /// <summary>
        /// Read only for the duration log in ExternalControl_OnFinished.
        /// </summary>
        private DateTime m_startTime = DateTime.MinValue;
        private AcquisitionReporter.AcquisitionState acquisitionState = AcquisitionReporter.AcquisitionState.Standby;

        /// <summary>
        /// Handles a library termination with a reason. The token is cleared before Terminated is
        /// raised, so a handler that calls Start keeps its new token.
        /// </summary>
        private void ExternalControl_OnTerminated(AcquisitionType acquisitionType, string reason)
        {
            if (m_userdata == null)
                return;

            LoggerModel.Log.Info("Terminated because of error: " + reason);

            acquisitionState = AcquisitionReporter.AcquisitionState.Standby;

            // Terminated
            var args = new TerminatedEventArgs
            {
                Userdata = m_userdata,
                AcquisitionType = acquisitionType,
                Reason = reason
            };

            // Clearing the token here also makes any later callbacks for this acquisition return
            // early.
            m_userdata = null;

            Terminated?.Invoke(this, args);

        }

        /// <summary>
        /// Handles the normal end of an acquisition the same way as termination, and also logs the
        /// elapsed seconds; a start 42.5 seconds earlier logs "42.5".
        /// </summary>
        private void ExternalControl_OnFinished(AcquisitionType acquisitionType)
        {
            if (m_userdata == null)
                return;

            acquisitionState = AcquisitionReporter.AcquisitionState.Standby;

            var args = new FinishedEventArgs
            {
                Userdata = m_userdata,
                AcquisitionType = acquisitionType
            };
            m_userdata = null;
            LoggerModel.Log.Info("Finished acquisition, it took: " + (DateTime.Now - m_startTime).TotalSeconds.ToString());
            Finished?.Invoke(this, args);
        }

        /// <summary>
        /// Forwards progress without changing the state or the token. A FenvazaException from a
        /// subscriber is logged and swallowed; other exceptions propagate.
        /// </summary>
        private void ExternalControl_OnUpdate(AcquisitionType acquisitionType, double progressFraction)
        {
            try
            {
                if (m_userdata == null)
                    return;

                LoggerModel.Log.Info("Update: " + progressFraction.ToString());
                var args = new UpdateEventArgs
                {
                    Userdata = m_userdata,
                    AcquisitionType = acquisitionType,
                    ProgressFraction = progressFraction
                };

                Update?.Invoke(this, args);

            }
            catch (FenvazaException ee)
            {
                LoggerModel.Log.Info(ee.Message);
            }
        }
    }
}
