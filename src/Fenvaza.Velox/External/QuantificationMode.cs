/*
 * Bit flags for the EDS quantification results to request; combine them with bitwise OR.
 */
using System;

namespace Fenvaza.Velox.External
{
    [Flags]
    public enum QuantificationMode
    {
        None = 0x0,
        Integrated = 0x1,
        Deconvoluted = 0x2,
        WeightPercent = 0x4,
        AtomicPercent = 0x8
    }
}
