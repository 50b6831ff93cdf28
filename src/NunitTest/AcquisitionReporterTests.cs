/*
 * Runs the shared acquisition-reporter suite against a real Fenvaza instance. Each override only
 * calls the inherited check, re-declaring it so that NUnit runs it under the Manual category. That
 * category lets a run include or exclude these checks as a group.
 */
using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using NUnit.Framework;
using Fenvaza.Interface.Dataset.AcquisitionReporter;

namespace Fenvaza.Velox.FenvazaModel.AcquisitionReporterModel
{
    [TestFixture]
    public class AcquisitionReporterTests : IAcquisitionReporterTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(applicationLoggerStub);
        }
        
        [Test]
        [ManualTest]
        public override void DefaultAcquisitionStateIsIdle()
        {
            base.DefaultAcquisitionStateIsIdle();
        }

        [Test]
        [ManualTest]
        public override void EstimatedTimeIsNotNullOrZero()
        {
            base.EstimatedTimeIsNotNullOrZero();
        }

        [Test]
        [ManualTest]
        public override void EstimatedTimeLeftIsNotNullOrZero()
        {
            base.EstimatedTimeLeftIsNotNullOrZero();
        }
    }
}
