/*
 * Arguments for Terminated: the Start token, acquisition type and reason; Reason stays null when
 * Start itself fails.
 */
using System;
using ExternalControlLib;

namespace Fenvaza.Velox.External
{
    public class TerminatedEventArgs : EventArgs
    {
        public object Userdata { get; set; }

        public AcquisitionType AcquisitionType { get; set; }

        public string Reason { get; set; }
    }
}
