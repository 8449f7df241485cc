/*
 * NUnit input like Billing's, but with Assert.AreEqual instead of Assert.Greater, so after
 * conversion the test expects no NUnit text or reference to remain.
 */
using System;
using NUnit.Framework;

namespace Catalog
{
    [TestFixture]
    public class ItemTests
    {
        [SetUp]
        public void Init()
        {
        }

        [Test("totals add up")]
        public void Totals()
        {
            Assert.AreEqual(3, 3);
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
