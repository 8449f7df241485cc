/*
 * Static helpers for naming and inspecting types while generating unit tests, working from both
 * reflection types and EnvDTE code model elements.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Reflection;
using EnvDTE;

namespace VSTools.Generators.UnitTests
{
  public class UnitTestData 
  {
    /// <summary>
    /// Keeps the text before the first backtick, so a reflection name such as "List`1" becomes
    /// "List"; text without one is unchanged.
    /// </summary>
    public static string Format( string input )
    {
      return input.Split( '`' )[0]; 
    }

    /// <summary>
    /// Appends one line to a fixed log file, opening and closing the file on every call.
    /// </summary>
    public static void Log( string Message )
    {
      StreamWriter streamWrit = new StreamWriter( @"C:\Log.txt", true );   
      streamWrit.Write( Message + System.Environment.NewLine );   
      streamWrit.Close();   
    }

    public static void CreateDirectories( string directory )
    {
      // Check directory, Create if needed
      if (System.IO.Directory.Exists( directory ))
        return;

      System.IO.Directory.CreateDirectory( directory );      
    }

    /// <summary>
    /// Considers only the constructors that Type.GetConstructors returns, picks the one with fewest
    /// parameters, the first on ties, and returns an empty array when there are none.
    /// </summary>
    public static ParameterInfo[] GetConstructorParameterInfo( Type type )
    {
      ConstructorInfo[] cInfoArr = type.GetConstructors();
      if (cInfoArr.Length < 1)
        return new ParameterInfo[0];

      ConstructorInfo smallest = cInfoArr[0];
      foreach (ConstructorInfo cInfo in cInfoArr)
        if (smallest.GetParameters().Length > cInfo.GetParameters().Length)
          smallest = cInfo;

      return smallest.GetParameters();
    }

    public static bool IsMock( CodeElement Element )
    {
      return false;
    }

    /// <summary>
    /// Each parameter adds "_" and its type text before any backtick, so (int a, string b) gives
    /// "_int_string".
    /// </summary>
    public static string GetParamTypeStr( CodeElements pinfo )
    {
      string paramTypeStr = "";
      foreach (CodeParameter param in pinfo)
        paramTypeStr += "_" + Format( param.Type.AsString );

      return paramTypeStr;
    }

    public static string GetParamsForCall( CodeElements pinfo )
    {
      string paramStr = "";

      foreach (CodeElement param in pinfo)
      {
        paramStr += GetParamName( param );        
      }

      return paramStr;
    }

    public static string GetParamName( CodeElement element )
    {
      return "_" + Format( element.Name );
    }

    public static string GetMockName( Type type )
    {
      string typeStr = Format(type.Name);
      if (typeStr.StartsWith( "I" ))
         if (char.IsUpper( typeStr[1] ))
            typeStr = typeStr.Remove(0,1);

      return "_" + typeStr + "Mock";
    }
    
    public static string GetGenericName( CodeElement element )
    {
      return Format( element.Name );
    }

  }
}
