/*
 * Declares a COM view of a project's references that can be enumerated and added to by path. Each
 * call to Add returns the Reference it created.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Reflection;
using EnvDTE;

namespace VSLangProj
{
	[ComImport, GuidAttribute("B8758EE4-0553-4BC9-8432-440449D35C14"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), DefaultMemberAttribute("Item"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public partial interface References : IEnumerable
	{
		#region Method: Add
		/// <summary>
		/// The path is passed as a BSTR.
		/// </summary>
		[DispId(6)]
		VSLangProj.Reference Add([In, MarshalAs(UnmanagedType.BStr)]string bstrPath);
		#endregion
		#region Method: AddProject
		/// <summary>
		/// Adds a reference to another project of the solution and returns it.
		/// </summary>
		[DispId(7)]
		VSLangProj.Reference AddProject([In, MarshalAs(UnmanagedType.Interface)]EnvDTE.Project pProject);
		#endregion
	}
}
