/*
 * Adds a unit test type to the writer-based generator base, held in a protected field that derived
 * generators can read.
 */
using VS.Logging;
using VSTools.Generators.Generator.Interfaces;

namespace VSTools.Generators.UnitTests.Generators
{
  public abstract class UnitTestGeneratorBase : VSTools.Generators.Generator.Base.GeneratorBase
  {
    #region protected variables

    protected UnitTestTypeEnum _UnitTestType;

    #endregion

    protected UnitTestGeneratorBase( IWriter writer, UnitTestTypeEnum unitTestType )
      : base( writer )
    {
      _UnitTestType = unitTestType;
    }
  }
}
