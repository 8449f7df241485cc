/*
 * Declares a COM view of an import element in a code file, as returned by
 * FileCodeModel2.AddImport. It gives the element's start and end text points and lets the imported
 * namespace and its alias be read and set.
 */
using System.Runtime.InteropServices;
using System.Reflection;
using EnvDTE;

namespace EnvDTE80
{
	[ComImport, GuidAttribute("0C9A256E-0FF9-4D4A-88E6-304ACF78225F"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), DefaultMemberAttribute("Name"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public interface CodeImport : CodeElement
	{
		#region Property: StartPoint
		[DispId(10)]
		new EnvDTE.TextPoint StartPoint {[return: MarshalAs(UnmanagedType.Interface)] get; }
		#endregion
		#region Property: EndPoint
		[DispId(11)]
		new EnvDTE.TextPoint EndPoint {[return: MarshalAs(UnmanagedType.Interface)] get; }
		#endregion
		#region Property: Namespace
		/// <summary>
		/// Holds the imported name as a BSTR and can be both read and set.
		/// </summary>
		[DispId(201)]
		string Namespace {[return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		#endregion
		#region Property: Alias
		/// <summary>
		/// Holds the alias given to the import, which can also be set.
		/// </summary>
		[DispId(202)]
		string Alias {[return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		#endregion
	}
}
