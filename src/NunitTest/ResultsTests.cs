using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using Fenvaza.Interface.Dataset.Results;
using NUnit.Framework;

namespace Fenvaza.Velox.FenvazaModel.ResultsModel
{
    [TestFixture, ManualTest]
    public class ResultsTests : IResultsTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(this.applicationLoggerStub);
        }
    }
}
