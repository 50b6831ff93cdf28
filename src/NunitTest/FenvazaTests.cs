using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using NUnit.Framework;

namespace Fenvaza.Velox.FenvazaModel
{
    [TestFixture]
    [ManualTest]
    public class FenvazaTests : IFenvazaTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(applicationLoggerStub);
        }

        #region FenvazaBasic

        [Test]
        [ManualTest]
        public override void CreateNewDataSet()
        {
            base.CreateNewDataSet();
        }

        [Test]
        [ManualTest]
        public override void DatasetStateAfterCreation()
        {
            base.DatasetStateAfterCreation();
        }

        [Test]
        [ManualTest]
        public override void GetExistingDataSet()
        {
            base.GetExistingDataSet();
        }

        #endregion
    }
}
