using System.Runtime.InteropServices;

namespace VSLangProj
{
    /// <summary>
    /// Only the Name of a project reference is declared, for prefix matching.
    /// </summary>
    [ComImport]
    [Guid("35D6FB50-35B6-4C81-B91C-3930B0D95386")]
    [TypeIdentifier]
    public interface Reference
    {
        string Name { [return: MarshalAs(UnmanagedType.BStr)][DispId(5)] get; }
    }
}
