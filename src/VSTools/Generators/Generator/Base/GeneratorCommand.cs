/*
 * Pairs a type string with the IGenerator to run for it. Both are set once at construction and
 * exposed read-only.
 */
using VSTools.Generators.Generator.Interfaces;

namespace VSTools.Generators.Generator.Base
{
    public class GeneratorCommand
    {
        private readonly string _Type;
        private readonly IGenerator _Generator;

        /// <summary>
        /// Neither argument is checked, so a null is stored as given.
        /// </summary>
        public GeneratorCommand(string type, IGenerator generator)
        {
            _Type = type;
            _Generator = generator;
        }

        public string Type
        {
            get { return _Type; }
        }

        public IGenerator Generator
        {
            get { return _Generator; }
        }
    }
}
