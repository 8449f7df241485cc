/*
 * Declares a COM view of a language project that gives its reference list and the automation
 * Project it belongs to.
 */
using System.Runtime.InteropServices;
using EnvDTE;

namespace VSLangProj
{
	[ComImport, GuidAttribute("2CFB826F-F6BF-480D-A546-95A0381CC411"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface VSProject
	{
		#region Property: References
		[DispId(1)]
		VSLangProj.References References {[return: MarshalAs(UnmanagedType.Interface)] get; }
		#endregion
		#region Property: Project
		/// <summary>
		/// Leads back to the EnvDTE.Project for the same project.
		/// </summary>
		[DispId(4)]
		EnvDTE.Project Project {[return: MarshalAs(UnmanagedType.Interface)] get; }
		#endregion
	}
}
