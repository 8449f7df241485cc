/*
 * Contract for a generator that writes output from a CodeClass and collects privates,
 * constructors, mockery names and uses.
 */
using System.Collections.Generic;
using EnvDTE;

namespace VSTools.Generators.Generator.Interfaces
{
    public interface IGenerator
    {
        IList<CodeElement> Privates{ get; }
        IList<CodeFunction> Constructors { get; }
        IList<string> Mockerys { get;}
        IList<CodeElement> Uses { get; }
        void Generate(CodeClass codeClass);
    }
}
