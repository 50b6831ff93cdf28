/*
 * Carries the dataset id that Fenvaza's acquisition event handlers use for lookup.
 */
using System;

namespace Fenvaza.Velox.FenvazaModel
{
    public class Userdata
    {
        public Guid datasetId;
        public Guid acquisitionGuid;
    }
}
