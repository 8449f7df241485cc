/*
 * Declares a COM view of a single project reference that can report its name and remove itself.
 */
using System.Runtime.InteropServices;
using EnvDTE;

namespace VSLangProj
{
	[ComImport, GuidAttribute("35D6FB50-35B6-4C81-B91C-3930B0D95386"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public partial interface Reference
	{
		#region Method: Remove
		/// <summary>
		/// Removes this reference from the References list it belongs to.
		/// </summary>
		[DispId(4)]
		void Remove();
		#endregion
		#region Property: Name
		[DispId(5)]
		string Name {[return: MarshalAs(UnmanagedType.BStr)] get; }
		#endregion
		#region Property: Path
		/// <summary>
		/// The referenced file's full path, which GeneratorBase adds to another project.
		/// </summary>
		[DispId(9)]
		string Path {[return: MarshalAs(UnmanagedType.BStr)] get; }
		#endregion
		#region Property: SourceProject
		/// <summary>
		/// The project a project reference points at; null for an assembly reference.
		/// </summary>
		[DispId(18)]
		EnvDTE.Project SourceProject {[return: MarshalAs(UnmanagedType.Interface)] get; }
		#endregion
	}
}
