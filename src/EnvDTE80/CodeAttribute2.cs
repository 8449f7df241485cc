/*
 * Declares a COM view of a code attribute that extends CodeAttribute. It adds calls to add
 * arguments and list them, and re-declares Name and Parent by DispId. An argument added through
 * AddArgument comes back as the CodeAttributeArgument declared here.
 */
using System.Runtime.InteropServices;
using System.Reflection;
using EnvDTE;

namespace EnvDTE80
{
	[ComImport, GuidAttribute("35187E2A-E5F6-4F89-A4CE-DA254640855B"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), DefaultMemberAttribute("Name"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface CodeAttribute2 : CodeAttribute
	{
		#region Property: Name
		/// <summary>
		/// DispId 0 is the IDispatch default member, which matches DefaultMember("Name").
		/// </summary>
		new string Name {[return: MarshalAs(UnmanagedType.BStr)] [DispId(0)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		#endregion
		#region Property: Parent
		[DispId(31)]
		new object Parent {[return: MarshalAs(UnmanagedType.IDispatch)] get; }
		#endregion
		#region Method: AddArgument
		/// <summary>
		/// Name and Position are optional objects marshalled as VARIANT, and when left out from C#
		/// they are passed as Type.Missing. Value is the only required argument.
		/// </summary>
		[DispId(201)]
		CodeAttributeArgument AddArgument([MarshalAs(UnmanagedType.BStr)]string Value, [In, Optional, MarshalAs(UnmanagedType.Struct)]object Name, [In, Optional, MarshalAs(UnmanagedType.Struct)]object Position);
		#endregion
		#region Property: Arguments
		[DispId(202)]
		EnvDTE.CodeElements Arguments {[return: MarshalAs(UnmanagedType.Interface)] get; }
		#endregion
	}
}
