/*
 * Finishes a generated test file: closes the class and namespace, then fills three placeholders in
 * the text already written with using lines, field declarations and setup assignments. All three
 * draw on the static Uses, Privates and Mockerys lists shared by every generator, so those must be
 * filled before Generate runs.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using VSTools.Generators.Generator.Base;
using VSTools.Generators.Generator.Interfaces;
using VSTools.Generators.UnitTests.Core;

namespace VSTools.Generators.UnitTests.Generators
{
  public class Footer : UnitTestGeneratorBase
  {
    public Footer( IWriter writer, UnitTestTypeEnum unitTestType ) : base( writer, unitTestType ) { }

    public override void Generate( CodeClass codeClass )
    {
      AddLine( "    }" );
      AddLine( "}" );
      Log( "GenerateUsesList(codeClass);" );
      GenerateUsesList( codeClass );
      Log( "GenerateClassVariablesList();" );
      GenerateClassVariablesList( codeClass );
      Log( "GenerateSetupForClassVariablesList();" );
      GenerateSetupForClassVariablesList();
    }

    /// <summary>
    /// Writes one MockRepository creation per mockery name, then one assignment per private element
    /// at twelve-space method indentation; two properties of the same type produce identical lines,
    /// and only the first is kept.
    /// </summary>
    private void GenerateSetupForClassVariablesList()
    {
      string setupVariables = "";

      List<string> found = new List<string>();

      foreach (string Mockery in Mockerys)
        setupVariables += "            " + Mockery + " = new MockRepository();" + Environment.NewLine;
      foreach (var codeElem in Privates)
      {
        string codeStr = "            " + GetParamName( codeElem ) + " = " + GetNewInstanceOfType( codeElem ) + Environment.NewLine;
        if (InList(codeStr,found) == false)
        {
          setupVariables += codeStr;
          found.Add( codeStr );
        }
      }

      Replace( PlaceHolders.SETUP_PLACE_HOLDER, setupVariables );
    }

    /// <summary>
    /// Declares the mockery fields, a _TestClass field of the class under test, and one field per
    /// private element, deduplicated by the exact declaration text.
    /// </summary>
    private void GenerateClassVariablesList( CodeClass codeClass )
    {
      string privatesList = "";
      List<string> found = new List<string>();

      foreach (string Mockery in Mockerys)
        privatesList += "        private MockRepository " + Mockery + ";" + Environment.NewLine;
      privatesList += "        private " + GetTypeDeclare( codeClass ) + " _TestClass;" + Environment.NewLine;
      foreach (var codeElem in Privates)
      {
        string paramName = GetParamName( codeElem );
        string typeName = GetTypeDeclare( codeElem );
        string codeStr = "        private " + typeName + " " + paramName + ";" + Environment.NewLine;
        if (InList(codeStr,found) == false)
        {
          privatesList += codeStr;
          found.Add( codeStr );
        }
      }
      
      Replace( PlaceHolders.PRIVATE_VARIABLES_PLACE_HOLDER, privatesList );
    }

    /// <summary>
    /// Starts from the tested class's own namespace; a System namespace is added only for a
    /// non-primitive element, so an int or string alone adds no using System line, and each
    /// namespace appears once.
    /// </summary>
    private void GenerateUsesList( CodeClass codeClass )
    {
      var namespaces = new List<string>();
      string usesList = "";

      namespaces.Add( codeClass.Namespace.FullName);

      foreach (CodeElement element in Uses)
      {
        string ns = GetNameSpace(element);
        if (ns == "System")
        {
          if (IsPrimitive( element ))
            continue;

          Log( "Element of Type ("+GetTypeDeclare(element)+") triggered System namespace to be used.");
        }

        if (InList(ns,namespaces) == false)
          namespaces.Add( ns );
      }

      foreach (string Namespace in namespaces)
      {
        Log( "Adding Namespace: " + Namespace );
        usesList += "using " + Namespace + ";" + Environment.NewLine;
      }

      Replace( PlaceHolders.USES_PLACE_HOLDER, usesList );
    }
  }
}
