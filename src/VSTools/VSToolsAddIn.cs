/*
 * Defines the add-in named "VSTools"; all other behavior is inherited from AddInBase.
 */
namespace VSTools
{
    using VS.AddIn;

    public class VSToolsAddIn : AddInBase
    {
        public override string Name
        {
            get { return "VSTools"; }
        }
    }
}
