/*
 * Runs the inherited health-check test suite unchanged against a real Fenvaza, with every test in
 * the Manual category.
 */
using Fenvaza.Velox.Common;
using Fenvaza.Interface;
using NUnit.Framework;
using Fenvaza.Interface.HealthCheck;

namespace Fenvaza.Velox.FenvazaModel.HealthCheckModel
{
    [TestFixture, ManualTest]
    public class HealthCheckTests : IHealthCheckTests
    {
        protected override IFenvaza CreateFenvaza()
        {
            return new Fenvaza(this.applicationLoggerStub);
        }
    }
}
