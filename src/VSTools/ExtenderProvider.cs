/*
 * Implements IExtenderProvider by declining every request: CanExtend always returns false, and
 * GetExtender returns the provider itself whatever arguments it receives.
 */
using EnvDTE;

namespace VSTools
{
    public class ExtenderProvider : IExtenderProvider
    {
        #region IExtenderProvider Members

        public object GetExtender(string extenderCatid, string extenderName, object extendeeObject, IExtenderSite extenderSite, int cookie)
        {
            return this;
        }

        public bool CanExtend(string extenderCatid, string extenderName, object extendeeObject)
        {
            return false;
        }

        #endregion
    }
}
