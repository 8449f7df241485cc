/*
 * Declares VSProject2 as a COM type identified by its GUID, exposing the project's References
 * collection through dispatch ID 1.
 */
using System.Runtime.InteropServices;
using VSLangProj;

namespace VSLangProj80
{
    [ComImport]
    [TypeIdentifier]
    [Guid("B1042570-25C6-424A-B58B-56FA83AA828A")]
    public interface VSProject2 : VSProject
    {
        VSLangProj.References References {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
        }
    }
}
