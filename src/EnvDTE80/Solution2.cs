/*
 * Declares a late-bound COM view of a solution that can be enumerated. It re-declares FileName,
 * Close and Projects with new so they are called by their DispIds, with strings marshalled as
 * BSTR.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Reflection;
using EnvDTE;

namespace EnvDTE80
{
	[ComImport, GuidAttribute("FA238614-FBB1-4314-A7F7-49AE8BB6C6BA"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), DefaultMemberAttribute("Item"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public partial interface Solution2 : _Solution, IEnumerable
	{
		#region Property: FileName
		[DispId(13)]
		new string FileName {[return: MarshalAs(UnmanagedType.BStr)] get; }
		#endregion
		#region Method: Close
		/// <summary>
		/// A call to Close() with no argument passes false for SaveFirst.
		/// </summary>
		[DispId(18)]
		new void Close([In]bool SaveFirst = false);
		#endregion
		#region Property: Projects
		/// <summary>
		/// Collection that FindProject scans by exact project name.
		/// </summary>
		[DispId(41)]
		new EnvDTE.Projects Projects {[return: MarshalAs(UnmanagedType.Interface)] get; }
		#endregion
	}
}
