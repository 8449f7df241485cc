/*
 * Declares a COM view of a code function that extends CodeFunction. It re-declares AddAttribute so
 * that it returns the attribute added to the function.
 */
using System.Runtime.InteropServices;
using System.Reflection;
using EnvDTE;

namespace EnvDTE80
{
	[ComImport, GuidAttribute("7E20CD35-8689-466D-8EA0-A863B7EA5DB9"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), DefaultMemberAttribute("Name"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface CodeFunction2 : CodeFunction
	{
		#region Method: AddAttribute
		/// <summary>
		/// When Position is left out it is passed as Type.Missing, while Name and Value must be
		/// given.
		/// </summary>
		[DispId(48)]
		new EnvDTE.CodeAttribute AddAttribute([MarshalAs(UnmanagedType.BStr)]string Name, [MarshalAs(UnmanagedType.BStr)]string Value, [Optional, MarshalAs(UnmanagedType.Struct)]object Position);
		#endregion
	}
}
