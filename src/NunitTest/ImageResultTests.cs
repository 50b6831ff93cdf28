/*
 * Runs the inherited image-result test suite unchanged against a real Fenvaza, with every test in
 * the Manual category.
 */
using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using Fenvaza.Interface.Dataset.Results;
using NUnit.Framework;

namespace Fenvaza.Velox.FenvazaModel.ImageResultModel
{
    [TestFixture, ManualTest]
    public class ImageResultTests : IImageResultTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(this.applicationLoggerStub);
        }
    }
}
