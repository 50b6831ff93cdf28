/*
 * Holds a dataset's acquisition parameters: three integer values and a list of input image files.
 * The second constructor rebuilds an instance from a saved form.
 */
using System.Collections.Generic;

namespace Fenvaza.Velox.FenvazaModel.DatasetModel
{
    using Fenvaza = global::Fenvaza;

    class AcquisitionParameters : Fenvaza.Interface.Dataset.IAcquisitionParameters
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public List<string> InputImageFiles { get; set; }

        internal AcquisitionParameters()
        {

        }

        /// <summary>
        /// Copies only X, Y and Z from the saved form, so InputImageFiles is left null on an
        /// instance built here.
        /// </summary>
        internal AcquisitionParameters(HistoryTracking.SavableAcquisitionParameters savedAcquisitionParameters)
        {
            X = savedAcquisitionParameters.X;
            Y = savedAcquisitionParameters.Y;
            Z = savedAcquisitionParameters.Z;
        }
    }
}
