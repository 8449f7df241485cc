/*
 * NUnit input for the conversion tests; its Assert.Greater is the one call the test expects to
 * stay on NUnit under an alias, so Billing keeps nunit.framework.
 */
using System;
using NUnit.Framework;

namespace Billing
{
    [TestFixture]
    public class InvoiceTests
    {
        [SetUp]
        public void Init()
        {
        }

        [Test("totals add up")]
        public void Totals()
        {
            Assert.Greater(3, 2);
        }

        [Test, Ignore("later")]
        public void Later()
        {
            Assert.Ignore("not yet");
        }

        [Test]
        [ExpectedException(typeof(ArgumentException), ExpectedMessage = "bad")]
        public void Bad()
        {
            Assert.IsInstanceOfType(typeof(string), "x");
        }
    }
}
