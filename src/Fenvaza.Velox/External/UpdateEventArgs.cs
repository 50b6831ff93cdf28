/*
 * Progress arguments for Update: the Start token, acquisition type and the fraction reported by
 * the library.
 */
using System;
using ExternalControlLib;

namespace Fenvaza.Velox.External
{
    public class UpdateEventArgs : EventArgs
    {
        public object Userdata { get; set; }

        public AcquisitionType AcquisitionType { get; set; }

        public double ProgressFraction { get; set; }
    }
}
