using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace VSLangProj
{
    /// <summary>
    /// Add takes a file path to an assembly and returns the new reference.
    /// </summary>
    [TypeIdentifier]
    [ComImport]
    [DefaultMember("Item")]
    [Guid("B8758EE4-0553-4BC9-8432-440449D35C14")]
    public interface References : IEnumerable
    {
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Reference Add([In, MarshalAs(UnmanagedType.BStr)] string bstrPath);
    }
}
