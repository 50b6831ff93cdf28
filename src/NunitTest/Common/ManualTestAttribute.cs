/*
 * Adds the NUnit category "Manual": "ManualTestAttribute" minus "TestAttribute" leaves "Manual".
 */
using NUnit.Framework;

namespace Fenvaza.Velox.Common
{
    public class ManualTestAttribute : CategoryAttribute
    {
        public ManualTestAttribute()
            : base(nameof(ManualTestAttribute).Replace("TestAttribute", string.Empty))
        {
        }
    }
}
