/*
 * Declares a COM view of a file's code model with one member added, AddImport. That method returns
 * the CodeImport for the import it has just added.
 */
using System.Runtime.InteropServices;
using EnvDTE;

namespace EnvDTE80
{
	[ComImport, GuidAttribute("A65964DF-3A07-45EB-882A-DD04602016B9"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface FileCodeModel2 : FileCodeModel
	{
		#region Method: AddImport
		/// <summary>
		/// When Position is left out it is passed as Type.Missing, and Alias has its own default.
		/// </summary>
		[DispId(202)]
		CodeImport AddImport([MarshalAs(UnmanagedType.BStr)]string Name, [In, Optional, MarshalAs(UnmanagedType.Struct)]object Position, [In, MarshalAs(UnmanagedType.BStr)]string Alias = "");
		#endregion
	}
}
