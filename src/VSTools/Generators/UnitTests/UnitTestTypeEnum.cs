/*
 * Chooses between MSTest and NUnit attribute names in generated tests.
 */
namespace VSTools.Generators.UnitTests
{
    public enum UnitTestTypeEnum
    {
        MSTest,
        NUnit
    }
}
