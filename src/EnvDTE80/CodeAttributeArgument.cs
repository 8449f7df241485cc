/*
 * Declares a COM view of a single attribute argument, giving its name, its value and the text
 * points where it begins and ends. Name and Value can be read and set as BSTR strings.
 */
using System.Runtime.InteropServices;
using System.Reflection;
using EnvDTE;

namespace EnvDTE80
{
	[ComImport, GuidAttribute("80F4779B-835D-4873-8356-2F34A759A514"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), DefaultMemberAttribute("Name"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface CodeAttributeArgument
	{
		#region Property: Name
		new string Name {[return: MarshalAs(UnmanagedType.BStr)] [DispId(0)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		#endregion
		#region Method: GetStartPoint
		/// <summary>
		/// Called without an argument, Part is the whole element including its attributes, and
		/// GetEndPoint uses the same default.
		/// </summary>
		[DispId(15)]
		EnvDTE.TextPoint GetStartPoint([In]vsCMPart Part = vsCMPart.vsCMPartWholeWithAttributes);
		#endregion
		#region Method: GetEndPoint
		[DispId(16)]
		EnvDTE.TextPoint GetEndPoint([In]vsCMPart Part = vsCMPart.vsCMPartWholeWithAttributes);
		#endregion
		#region Property: Value
		/// <summary>
		/// DispId 200 starts the block of members that belong to this interface.
		/// </summary>
		[DispId(200)]
		new string Value {[return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		#endregion
	}
}
