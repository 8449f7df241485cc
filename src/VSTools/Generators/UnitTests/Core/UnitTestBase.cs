/*
 * Keeps a list of named generators for unit test output. AddCommand builds each generator by
 * reflection and stores it under a type string, and RunCommand logs the call, looks the generator
 * up by that string and runs it on a class. Generator returns the first command registered with a
 * matching type, or null. Subclasses also get the DTE2 application object.
 */
using EnvDTE;
using EnvDTE80;
using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using System;
using System.Collections.Generic;
using VSTools.Generators.UnitTests.Generators;

namespace VSTools.Generators.UnitTests.Core
{
    public abstract class UnitTestBase : GeneratorBase
    {
        readonly List<GeneratorCommand> _Commands = new List<GeneratorCommand>();
        
        protected readonly DTE2 _ApplicationObject;

        public UnitTestBase(IWriter writer, DTE2 applicationObject)
            : base(writer)
        {
            _ApplicationObject = applicationObject;
        }

        public void AddCommand(string type, Type generator, params object[] parameters)
        {
            // Only a type whose grandparent is exactly GeneratorBase passes, e.g. a class deriving
            // from an intermediate base that derives from GeneratorBase; a direct subclass of
            // GeneratorBase is rejected.
            if(generator.BaseType.BaseType != typeof(GeneratorBase))
                throw new ArgumentException("Generator must be of type GeneratorBase but was " + generator.BaseType);
            // The parameters go to the generator's constructor, so they must match one of its
            // signatures, e.g. a writer and a unit test type.
            _Commands.Add(new GeneratorCommand(type, (IGenerator)Activator.CreateInstance(generator, parameters)));
        }

        protected IGenerator Generator(string type)
        {
            var generatorCommand = _Commands.Find(delegate(GeneratorCommand command)
                                  {
                                      if (type == command.Type)
                                          return true;

                                      return false;
                                  });

            return generatorCommand != null ? generatorCommand.Generator : null;
        }

        protected void RunCommand(string type, CodeClass codeClass)
        {
            Log("RunCommand(" + type + ");");
            // The type must have been registered with AddCommand first, since an unknown type
            // yields a null generator.
            Generator(type).Generate(codeClass);
        }
    }
}
