using System;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;

namespace EnvDTE80
{
    /// <summary>
    /// Embedded COM interop type; only the members used here are declared, with DispIds for
    /// late-bound access.
    /// </summary>
    [TypeIdentifier]
    [DefaultMember("Name")]
    [ComImport]
    [Guid("2EE1E9FA-0AFE-4348-A89F-ED9CB45C99CF")]
    public interface DTE2 : _DTE
    {
        Solution Solution { [DispId(209)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        Documents Documents { [DispId(220)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        Document ActiveDocument { [DispId(221)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
