using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;

namespace EnvDTE80
{
    /// <summary>
    /// Embedded interop view of the solution; AddFromTemplate can return null even on success.
    /// </summary>
    [ComImport]
    [Guid("FA238614-FBB1-4314-A7F7-49AE8BB6C6BA")]
    [DefaultMember("Item")]
    [TypeIdentifier]
    public interface Solution2 : _Solution, IEnumerable
    {

        [DispId(15)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Project AddFromTemplate([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In, MarshalAs(UnmanagedType.BStr)] string Destination, [In, MarshalAs(UnmanagedType.BStr)] string ProjectName, [In] bool Exclusive = false);



        /// <summary>
        /// Collection that FindProject scans by exact project name.
        /// </summary>
        Projects Projects { [DispId(41)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
