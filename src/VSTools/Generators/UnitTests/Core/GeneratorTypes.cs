/*
 * Names each section of a generated unit test file.
 */
namespace VSTools.Generators.UnitTests.Core
{
    public enum GeneratorTypes
    {
        Header,
        Setup,
        TearDown,
        Constructors,
        Methods,
        Properties,
        Footer
    }
}
