/*
 * Turns EnvDTE code model elements into generated C# text and sends every line to an injected
 * IWriter, to which AddLine, Clear, Replace and WriteToFile forward. Derived generators implement
 * Generate for a class and use the helpers here: type names are shortened to identifier-friendly
 * forms, primitives get literal defaults, most interfaces become mocks, and constructor calls use
 * the constructor with the fewest parameters. Elements recorded through AddPrivates and AddUses
 * collect in static lists shared by all generator instances, so what one generator records another
 * can read later through Privates, Uses and Mockerys.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using VS.Logging;
using VSLangProj80;
using VSTools.Generators.Generator.Interfaces;
using VSLangProj;

namespace VSTools.Generators.Generator.Base
{
  public abstract class GeneratorBase : IGenerator, IWriter
  {
    #region member variables

    /// <summary>
    /// Matched by index with _PrimitiveDefaults, so both arrays must keep the same length and
    /// order; for example index 5 pairs "float" with "0.0". IsPrimitive and
    /// GetDefaultValueOfPrimitive also accept each name with a trailing "?".
    /// </summary>
    static readonly string[] _Primitives = { "string",
                                             "int",
                                             "int16",
                                             "int32",
                                             "int64",
                                             "float",
                                             "double",
                                             "bool" };

    static readonly string[] _PrimitiveDefaults = { "\"\"",
                                                    "0",
                                                    "0",
                                                    "0",
                                                    "0",
                                                    "0.0",
                                                    "0.0",
                                                    "false" };

    /// <summary>
    /// These lists are static, so every generator instance reads and appends to the same contents;
    /// nothing in this class removes entries, and duplicates are kept, leaving deduplication to
    /// whatever writes them out.
    /// </summary>
    static readonly IList<CodeElement> _Privates = new List<CodeElement>();
    static readonly IList<CodeFunction> _Constructors = new List<CodeFunction>();
    static readonly IList<string> _Mockerys = new List<string>();
    static readonly IList<CodeElement> _Uses = new List<CodeElement>();
    private readonly IWriter _Writer;

    #endregion

    #region abstract members

    public abstract void Generate( CodeClass codeClass );

    #endregion

    #region constructors

    protected GeneratorBase( IWriter writer )
    {
      _Writer = writer;
    }

    #endregion

    #region properties

    public IWriter Writer
    {
      get { return _Writer; }
    }

    public IList<CodeElement> Privates
    {
      get { return _Privates; }
    }

    public IList<CodeFunction> Constructors
    {
      get { return _Constructors; }
    }

    public IList<string> Mockerys
    {
      get { return _Mockerys; }
    }

    public IList<CodeElement> Uses
    {
      get { return _Uses; }
    }

    #endregion

    #region public methods

    public virtual void AddLine()
    {
      _Writer.AddLine();
    }

    public virtual void AddLine( string message )
    {
      _Writer.AddLine( message );
    }

    /// <summary>
    /// The message goes through string.Format, so literal braces in it must be doubled as {{ and }}
    /// or the call throws a FormatException.
    /// </summary>
    public virtual void AddLine( string message, params object[] parameters )
    {
      _Writer.AddLine( string.Format( message, parameters ) );
    }


    public void Clear()
    {
      _Writer.Clear();
    }

    public void WriteToFile( string newFilePath )
    {
      _Writer.WriteToFile( newFilePath );
    }

    public void Replace( string replacethis, string withthis )
    {
      _Writer.Replace( replacethis, withthis );
    }

    #endregion

    #region protected methods

    protected virtual void AddPrivates( IList<CodeProperty> Properties )
    {
      foreach (CodeProperty property in Properties)
        AddPrivates( property );
    }


    protected virtual void AddPrivates( CodeProperty property )
    {
      AddPrivates( (CodeElement)property );
    }

    protected virtual void AddPrivates( CodeElements elements )
    {
      foreach (CodeElement element in elements)
        AddPrivates( element );
    }

    /// <summary>
    /// Primitive-typed elements are dropped entirely; any other element goes into both Privates,
    /// which Footer turns into test fields and setup lines, and Uses, whose namespaces become using
    /// lines.
    /// </summary>
    protected virtual void AddPrivates( CodeElement element )
    {
      if (IsPrimitive( element ))
        return;

      _Privates.Add( element );
      _Uses.Add( element );
    }

    protected virtual void AddUses( IList<CodeProperty> Properties )
    {
      foreach (CodeProperty property in Properties)
        AddUses( property );
    }


    protected virtual void AddUses( CodeProperty property )
    {
      AddUses( (CodeElement)property );
    }

    protected virtual void AddUses( CodeElements elements )
    {
      foreach (CodeElement element in elements)
        AddUses( element );
    }

    protected virtual void AddUses( CodeElement element )
    {
      _Uses.Add( element );
    }

    protected virtual void Log( string message )
    {
      VS.Logging.Logger.LogDebug( message );
    }

    protected virtual string GetParamTypeStr( CodeFunction codeFunction )
    {
      if (codeFunction == null)
        return "";

      return GetParamTypeStr( codeFunction.Parameters );
    }

    /// <summary>
    /// Each parameter adds an underscore and its GetTypeName form, so (int a, List&lt;Foo&gt; b)
    /// yields "_int_ListOfFoo", and no parameters yield an empty string.
    /// </summary>
    protected virtual string GetParamTypeStr( CodeElements parameters )
    {
      string paramTypeStr = "";
      foreach (CodeParameter param in parameters)
        paramTypeStr += "_" + GetTypeName( param.Type );

      if (paramTypeStr.Length > 0)
        paramTypeStr.Substring(0, paramTypeStr.Length-2);

      return paramTypeStr;
    }

    protected static string GetTypeName( CodeTypeRef typeRef )
    {
      return GetTypeName( typeRef.AsString );
    }

    /// <summary>
    /// Produces an identifier-friendly name: generic arguments are each shortened and appended
    /// after "Of", the namespace is dropped and "?" removed. For
    /// "System.Collections.Generic.List&lt;MyApp.Item&gt;" the arguments give "OfItem", the text
    /// becomes "System.Collections.Generic.ListOfItem" and the namespace cut leaves "ListOfItem";
    /// "int?" becomes "int".
    /// </summary>
    protected static string GetTypeName( string typeRef )
    {
      string typeName = typeRef;
      int gen = typeName.IndexOf( '<' );
      if (gen > -1)
      {
        int tgen = typeName.IndexOf( '>' );
        string genTypeName = "";
        if (tgen > -1)
          genTypeName = "Of" + string.Join( "", Array.ConvertAll( typeName.Substring( gen + 1, tgen - gen - 1 ).Split( ',' ), arg => GetTypeName( arg.Trim() ) ) );

        typeName = typeName.Substring( 0, gen ) + genTypeName;
      }

      // The arguments were shortened first, so the last dot found here belongs to the outer
      // namespace; a dot at index 0 is left in place because the test is gen > 0.
      gen = typeName.LastIndexOf( '.' );
      if (gen > 0)
        typeName = typeName.Remove( 0, gen + 1 );

      typeName = typeName.Replace( "?", "" );

      return typeName;
    }

    /// <summary>
    /// Gives the name to instantiate with new: an interface name loses its leading I, so
    /// "IRepository" becomes "Repository", while other names pass through from GetTypeDeclare
    /// unchanged.
    /// </summary>
    protected string GetTypeInstance( CodeElement element )
    {
      string instanceStr = GetTypeDeclare( element );
      if (IsInterface( instanceStr ))
        instanceStr = instanceStr.Remove( 0, 1 );

      return instanceStr;
    }

    protected string GetTypeMockInstance( CodeElement element )
    {
      return GetTypeDeclare( element );
    }

    protected string GetTypeDeclare( CodeClass codeClass )
    {
      return GetTypeDeclare( (CodeElement)codeClass );
    }

    /// <summary>
    /// Parameters and properties are resolved through their declared type and classes through their
    /// name; other element kinds, and any exception thrown while reading the code model, which is
    /// logged, fall back to element.Name.
    /// </summary>
    protected string GetTypeDeclare( CodeElement element )
    {
      try
      {
        switch (element.Kind)
        {
          case vsCMElement.vsCMElementParameter:
            return GetTypeDeclare( ( (CodeParameter)element ).Type );
          case vsCMElement.vsCMElementProperty:
            return GetTypeDeclare( ( (CodeProperty)element ).Type );
          case vsCMElement.vsCMElementClass:
            return GetTypeDeclare( ( (CodeClass)element ).Name );
        }
      }
      catch (Exception e)
      {
        Log( "Exception in GetTypeDeclare(element): " + e.Message );
      }

      return element.Name;
    }

    protected static string GetTypeDeclare( CodeTypeRef typeRef )
    {
      return GetTypeDeclare( typeRef.AsString );
    }

    /// <summary>
    /// Unlike GetTypeName, keeps generic angle brackets and any "?" so the result can be used in a
    /// declaration; for example "MyApp.Data.IRepo&lt;MyApp.Item&gt;" becomes "IRepo&lt;Item&gt;"
    /// and "int?" stays "int?".
    /// </summary>
    protected static string GetTypeDeclare( string typeRef )
    {
      string typeName = typeRef;
      int gen = typeName.IndexOf( '<' );
      if (gen > -1)
      {
        int tgen = typeName.IndexOf( '>' );
        string genTypeName = "";
        // Each generic argument is shortened on its own, e.g. "Dictionary<string, Foo.Bar>"
        // gives "Dictionary<string, Bar>".
        if (tgen > -1)
          genTypeName = "<" + string.Join( ", ", Array.ConvertAll( typeName.Substring( gen + 1, tgen - gen - 1 ).Split( ',' ), arg => GetTypeName( arg.Trim() ) ) ) + ">";

        typeName = typeName.Substring( 0, gen ) + genTypeName;
      }

      // Runs after the arguments are shortened, so the last dot found lies in the outer type's
      // namespace.
      gen = typeName.LastIndexOf( '.' );
      if (gen > 0)
        typeName = typeName.Remove( 0, gen + 1 );

      return typeName;
    }

    /// <summary>
    /// Returns the parameters of the class's constructor with the fewest parameters, or null when
    /// the element is not a class, has no constructors, or reading it throws; GetParamsForCall
    /// turns null into an empty argument list, so the caller still writes "()".
    /// </summary>
    protected CodeElements GetConstructorParameterInfo( CodeElement element )
    {
      try
      {
        if (element.Kind != vsCMElement.vsCMElementClass)
          return null;

        CodeClass codeClass = (CodeClass)element;
        IList<CodeFunction> cFuncList = GetConstructors( codeClass );
        if (cFuncList.Count == 0)
          return null;

        int TestConstructor = IndexOfFunctionWithLeastParameters( cFuncList );
        if (TestConstructor == -1)
          return null;

        CodeFunction cFunc = cFuncList[TestConstructor];
        return cFunc.Parameters;
      }
      catch (Exception e)
      {
        Log( "Exception in GetConstructorParameterInfo(element): " + e.Message );
      }

      return null;
    }

    /// <summary>
    /// Collects constructors among the class's direct children; a code model class that throws
    /// NotImplementedException for Children yields an empty list, which callers treat as having no
    /// constructor.
    /// </summary>
    protected static List<CodeFunction> GetConstructors( CodeClass codeClass )
    {
      List<CodeFunction> cfList = new List<CodeFunction>();
      CodeElements cChildren = null;

      try
      {
        cChildren = codeClass.Children;
      }
      catch (NotImplementedException)
      {
        return cfList;
      }

      foreach (CodeElement child in cChildren)
      {
        if (child.Kind == vsCMElement.vsCMElementFunction)
        {
          CodeFunction cf = (CodeFunction)child;
          if (cf.FunctionKind == vsCMFunction.vsCMFunctionConstructor)
            cfList.Add( cf );
        }
      }

      return cfList;
    }

    /// <summary>
    /// A strict less-than keeps the earliest function on ties: parameter counts 2, 0, 0 give index
    /// 1. An empty list leaves the index at -1.
    /// </summary>
    protected static int IndexOfFunctionWithLeastParameters( IList<CodeFunction> functions )
    {
      int indexOfLeastParams = -1;
      int numberOfParams = -1;

      for (int i = 0; i < functions.Count; i++)
      {
        if (numberOfParams == -1 || functions[i].Parameters.Count < numberOfParams)
        {
          numberOfParams = functions[i].Parameters.Count;
          indexOfLeastParams = i;
        }
      }

      return indexOfLeastParams;
    }

    /// <summary>
    /// Builds an argument list from parameter types alone: primitives get their literal default and
    /// other types the field name GetParamName gives them, each followed by ", " which is trimmed
    /// from the end. For (int count, IFoo foo, int? limit) the result is "0, _FooMock, null". Null
    /// input or an exception gives an empty string.
    /// </summary>
    protected string GetParamsForCall( CodeElements parameters )
    {
      try
      {
        if (parameters == null)
          return "";

        string paramStr = "";
        foreach (CodeParameter param in parameters)
        {
          if (IsPrimitive( param.Type ))
            paramStr += GetDefaultValueOfPrimitive( param.Type );
          else
            paramStr += GetParamName( param.Type );

          paramStr += ", ";
        }

        if (paramStr.Length > 0)
          paramStr = paramStr.Substring( 0, paramStr.Length - 2 );

        return paramStr;
      }
      catch (Exception e)
      {
        Log( "Exception in GetParamsForCall(parameters): " + e.Message );
      }

      return "";
    }

    /// <summary>
    /// Uses the declared form so a nullable such as "int?" is recognised and given "null", while
    /// "int" maps through the parallel array to "0"; any type not in the list yields a visible
    /// marker text in the generated code.
    /// </summary>
    protected static string GetDefaultValueOfPrimitive( CodeTypeRef typeRef )
    {
      string typeStr = GetTypeDeclare( typeRef );
      for (int i = 0; i < _Primitives.Length; i++)
      {
        string primitive = _Primitives[i];
        if (typeStr == primitive)
          return _PrimitiveDefaults[i];
        if (typeStr == primitive + "?")
          return "null";
      }

      return "<UNKNOWN_DEFAULT_VALUE>";
    }

    protected static bool IsUpper( char character )
    {
      return char.IsUpper( character );
    }


    protected static string GetParamName( CodeElement element )
    {
      switch (element.Kind)
      {
        case vsCMElement.vsCMElementParameter:
          return GetParamName( ((CodeParameter)element).Type );
        case vsCMElement.vsCMElementProperty:
          return GetParamName( ((CodeProperty)element).Type );
        default:
          return element.Name;
      }
    }


    protected static string GetParamName( CodeTypeRef typeRef )
    {
      string name = GetTypeName( typeRef );
      if (IsMock( name ))
        name += "Mock";

      if (IsInterface( name ))
        name = name.Remove( 0, 1 );

      return "_" + name;
    }

    /// <summary>
    /// Only public properties among the class's direct children are returned, in code model order.
    /// </summary>
    protected static IList<CodeProperty> GetProperties( CodeClass codeClass )
    {
      List<CodeProperty> fieldList = new List<CodeProperty>();
      foreach (CodeElement child in codeClass.Children)
      {
        if (child.Kind == vsCMElement.vsCMElementProperty)
        {
          CodeProperty field = (CodeProperty)child;
          if (field.Access == vsCMAccess.vsCMAccessPublic)
            fieldList.Add( field );
        }
      }

      return fieldList;
    }

    /// <summary>
    /// Returns every function child whose name differs from the class name, which leaves out
    /// constructors but keeps methods of any access level.
    /// </summary>
    protected static IList<CodeFunction> GetMethods( CodeClass codeClass )
    {
      List<CodeFunction> funcList = new List<CodeFunction>();
      foreach (CodeElement child in codeClass.Children)
      {
        if (child.Kind == vsCMElement.vsCMElementFunction && child.Name != codeClass.Name)
        {
          CodeFunction func = (CodeFunction)child;
          funcList.Add( func );
        }
      }

      return funcList;
    }


    protected static string Format( string strtoformat )
    {
      return strtoformat;
    }

    /// <summary>
    /// Compares the raw AsString text, so only these five exact names get a default; everything
    /// else, including nullable forms, returns an empty string.
    /// </summary>
    protected static string GetDefaultValue( CodeTypeRef typeRef )
    {
      string typeStr = typeRef.AsString;
      if (typeStr == "string")
        return "\"\"";
      if (typeStr == "int")
        return "0";
      if (typeStr == "double")
        return "0.0";
      if (typeStr == "float")
        return "0.0";
      if (typeStr == "bool")
        return "false";

      return "";
    }

    protected bool IsPrimitive( CodeElement element )
    {
      return IsPrimitive( GetTypeDeclare(element) );
    }

    protected static bool IsPrimitive( CodeTypeRef typeRef )
    {
      return IsPrimitive( GetTypeDeclare(typeRef) );
    }

    /// <summary>
    /// Matches the declared type text exactly against the primitive list, with or without a
    /// trailing "?", so "int?" counts but "Int32" or "List&lt;int&gt;" do not.
    /// </summary>
    protected static bool IsPrimitive( string type )
    {
      foreach (string primitive in _Primitives)
      {
        if (type == primitive || type == primitive + '?')
          return true;
      }

      return false;
    }

    protected static bool IsValueType( CodeTypeRef typeRef )
    {
      return false;
    }

    protected static bool IsInterface( CodeTypeRef typeRef )
    {
      var typeName = GetTypeName( typeRef );
      return IsInterface( typeName );
    }

    protected static bool IsInterface( string type )
    {
      return type.StartsWith( "I" ) && IsUpper( type[1] );
    }

    /// <summary>
    /// Interfaces are mocked except those starting with IList, IEnumerable or ICollection, which
    /// GetParamName then names like ordinary fields.
    /// </summary>
    protected static bool IsMock( string type )
    {
      return IsInterface( type ) && !type.StartsWith( "IList" )
                                 && !type.StartsWith( "IEnumerable" )
                                 && !type.StartsWith( "ICollection" );
    }

    /// <summary>
    /// Only parameters and properties are judged by their type; any other kind, or an exception,
    /// which is logged, counts as not a mock, so a class element is never mocked here.
    /// </summary>
    protected bool IsMock( CodeElement element )
    {
      try
      {
        switch (element.Kind)
        {
          case vsCMElement.vsCMElementParameter:
            return IsMock( ( (CodeParameter)element ).Type );
          case vsCMElement.vsCMElementProperty:
            return IsMock( ( (CodeProperty)element ).Type );
        }
      }
      catch (Exception e)
      {
        Log( "Exception in IsMock(element): " + e.Message );
      }

      return false;
    }

    protected static bool IsMock( CodeTypeRef typeRef )
    {
      var typeName = GetTypeName( typeRef );
      return IsMock( typeName );
    }

    /// <summary>
    /// Takes the full type name, drops generic arguments at the first '&lt;' and removes the last
    /// dotted segment: "System.Collections.Generic.List&lt;MyApp.Item&gt;" gives
    /// "System.Collections.Generic".
    /// </summary>
    protected static string GetNameSpace( CodeElement element )
    {
      switch (element.Kind)
      {
        case vsCMElement.vsCMElementParameter:
          return StripLastString( ( (CodeParameter)element ).Type.AsFullName.Split( '<' )[0], '.' );
        case vsCMElement.vsCMElementProperty:
          return StripLastString( ( (CodeProperty)element ).Type.AsFullName.Split( '<' )[0], '.' );
        default:
          return StripLastString( element.FullName.Split( '<' )[0], '.' );
      }
    }

    /// <summary>
    /// A string without the separator comes back unchanged, so a name with no namespace yields
    /// itself.
    /// </summary>
    protected static string StripLastString( string test, char seperator )
    {
      int pos = test.LastIndexOf( seperator );
      if (pos > -1)
        return test.Substring( 0, pos );

      return test;
    }


    /// <summary>
    /// Returns the first project whose name matches exactly, or null.
    /// </summary>
    protected static Project FindProject( string project, Projects projects )
    {
      foreach (Project proj in projects)
      {
        if (proj.Name == project)
          return proj;
      }

      return null;
    }


    /// <summary>
    /// Searches only the given level of items, not nested ones, returning the first exact name
    /// match or null.
    /// </summary>
    protected static ProjectItem FindProjectItem( string projectItem, ProjectItems parentItems )
    {
      ProjectItem found = null;
      foreach (ProjectItem item in parentItems)
      {
        if (item.Name == projectItem)
        {
          found = item;
          break;
        }
      }

      return found;
    }

    /// <summary>
    /// Adds a file reference by the imported reference's path through the project's VSProject2
    /// object; a failed cast or add is logged and not rethrown.
    /// </summary>
    protected void AddReferenceToProject( Project project, Reference import )
    {
      try
      {
        VSProject2 proj = (VSProject2)project.Object;
        proj.References.Add( import.Path );
        Log( @"Added reference (""" + import.Name + "\") to project (\"" + project.Name + "\")" );
      }
      catch (Exception e)
      {
        Log( "Exception adding reference: " + e.Message );
      }
    }

    protected void AddProjectReferenceToProject( Project project, Project import )
    {
      try
      {
        VSProject2 proj = (VSProject2)project.Object;
        proj.References.AddProject( import );
        Log( @"Added project reference (""" + import.Name + "\") to project (\"" + project.Name + "\")" );
      }
      catch (Exception e)
      {
        Log( "Exception adding project reference: " + e.Message );
      }
    }

    /// <summary>
    /// Reports whether any existing reference was produced from the given project; any exception is
    /// logged and treated as not found.
    /// </summary>
    protected bool ContainsProjectReferenceToProject( Project project, Project import )
    {
      try
      {
        VSProject2 proj = (VSProject2)project.Object;
        foreach (Reference reference in proj.References)
        {
          if (reference.SourceProject == import)
            return true;
        }
      }
      catch (Exception e)
      {
        Log( "Exception finding project reference: " + e.Message );
      }

      return false;
    }

    /// <summary>
    /// Matches existing references by file path rather than by name; any exception is logged and
    /// treated as not found.
    /// </summary>
    protected bool ContainsReferenceToReference( Project project, Reference import )
    {
      try
      {
        VSProject2 proj = (VSProject2)project.Object;
        foreach (Reference reference in proj.References)
        {
          if (reference.Path == import.Path)
            return true;
        }
      }
      catch (Exception e)
      {
        Log( "Exception finding project reference: " + e.Message );
      }

      return false;
    }


    /// <summary>
    /// Indented eight spaces to sit at class member level in the generated file; each call needs a
    /// matching EndRegion for the output to compile.
    /// </summary>
    protected void Region( string heading )
    {
      AddLine( "        #region " + heading );
    }

    protected void EndRegion()
    {
      AddLine( @"        #endregion" );
    }

    /// <summary>
    /// A mock comes from the first name in Mockerys, for example "_Mocks.CreateMock&lt;IFoo&gt;();"
    /// keeping the interface name, so Mockerys must hold at least one entry; any other element gets
    /// "new Foo(args);" using the interface-stripped name and defaults from the smallest
    /// constructor.
    /// </summary>
    protected string GetNewInstanceOfType( CodeElement element )
    {
      if (IsMock( element ))
      {
        String mockInstance = GetTypeMockInstance( element );
        return _Mockerys[0] + ".CreateMock<" + mockInstance + ">();";
      }

      String instance = GetTypeInstance( element );
      return "new " + instance + "(" + GetParamsForCall( GetConstructorParameterInfo( element ) ) + ");";
    }

    /// <summary>
    /// Exact, case-sensitive string match; used to keep duplicate generated lines and namespaces
    /// out of the output.
    /// </summary>
    protected static bool InList( string str, List<string> list )
    {
      return null != list.Find( ( match ) => { if (match == str) return true; return false; } );
    }


    #endregion
  }
}
