/*
 * Arguments for Finished: the token given to Start and the acquisition type.
 */
using System;
using ExternalControlLib;

namespace Fenvaza.Velox.External
{
    public class FinishedEventArgs : EventArgs
    {
        public object Userdata { get; set; }

        public AcquisitionType AcquisitionType { get; set; }
    }
}
