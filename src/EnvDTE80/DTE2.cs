/*
 * Declares a late-bound COM view of the automation root that exposes only Solution, UndoContext
 * and SuppressUI. Each of these hides the _DTE member with new and reaches it through its DispId.
 */
using System.Runtime.InteropServices;
using System.Reflection;
using EnvDTE;

namespace EnvDTE80
{
	[ComImport, GuidAttribute("2EE1E9FA-0AFE-4348-A89F-ED9CB45C99CF"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch), DefaultMemberAttribute("Name"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation | TypeLibTypeFlags.FDispatchable)]
	public partial interface DTE2 : _DTE
	{
        
		#region Property: Solution
		[DispId(209)]
		new EnvDTE.Solution Solution {get; }
		#endregion
		#region Property: UndoContext
		[DispId(235)]
		new EnvDTE.UndoContext UndoContext {get; }
		#endregion
		#region Property: SuppressUI
		/// <summary>
		/// The only member here with a setter.
		/// </summary>
		[DispId(243)]
		new bool SuppressUI {get; set; }
		#endregion
	}
}
