/*
 * Declares Solution2.AddFromTemplate, which creates a project from a template file in a
 * destination folder under a given name and returns it as a COM interface.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;

namespace EnvDTE80
{
    [TypeIdentifier]
    public partial interface Solution2 : _Solution, IEnumerable
    {

        [DispId(15)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Project AddFromTemplate([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In, MarshalAs(UnmanagedType.BStr)] string Destination, [In, MarshalAs(UnmanagedType.BStr)] string ProjectName, [In] bool Exclusive = false);

    }
}
