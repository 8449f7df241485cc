/*
 * Declares the DTE2 members, marshalled as COM interfaces, that return the open documents
 * collection and the active document.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;

namespace EnvDTE80
{
    [TypeIdentifier]
    public partial interface DTE2 : _DTE
    {
        Documents Documents { [DispId(220)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        Document ActiveDocument { [DispId(221)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
