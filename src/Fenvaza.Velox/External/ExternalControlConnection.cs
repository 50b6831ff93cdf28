/*
 * Connect creates the external control object, subscribes this class's handlers to its error,
 * stopped and progress events, and only then stores it and sets m_connected; any exception becomes
 * a FenvazaConnectException carrying the original message. Disconnect detaches the same three
 * handlers before dropping the object and clearing the flag.
 */
using System;
using Fenvaza.Interface.Exceptions;

namespace Fenvaza.Velox.External
{
    public partial class ExternalControl
    {
        public void Connect()
        {
            try
            {
                var externalAccessControl = new ExternalControlLib.ExternalControl();
                externalAccessControl.AcquisitionError += ExternalControl_OnTerminated;
                externalAccessControl.AcquisitionStopped += ExternalControl_OnFinished;
                externalAccessControl.UpdateProgress += ExternalControl_OnUpdate;
                // Assigned only after all three subscriptions, so a failure above leaves both
                // fields as they were.
                m_externalAccessControl = externalAccessControl;
                m_connected = true;
            }
            catch (Exception ee)
            {
                throw new FenvazaConnectException("Unable to connect to Velox: " + ee.Message, ee);
            }
        }

        public void Disconnect()
        {
            if (m_externalAccessControl != null)
            {
                m_externalAccessControl.AcquisitionError -= ExternalControl_OnTerminated;
                m_externalAccessControl.AcquisitionStopped -= ExternalControl_OnFinished;
                m_externalAccessControl.UpdateProgress -= ExternalControl_OnUpdate;
                m_externalAccessControl = null;
            }
            m_connected = false;
        }
    }
}
