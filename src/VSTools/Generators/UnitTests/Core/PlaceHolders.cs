namespace VSTools.Generators.UnitTests.Core
{
    /// <summary>
    /// Markers written into output and later replaced. The emitted text must match these values
    /// exactly.
    /// </summary>
    public static class PlaceHolders
    {
        public const string USES_PLACE_HOLDER = "//<USES_PLACE_HOLDER>";
        public const string PRIVATE_VARIABLES_PLACE_HOLDER = "//<PRIVATE_VARIABLES_PLACE_HOLDER>";
        public const string SETUP_PLACE_HOLDER = "//<SETUP_PLACE_HOLDER";
    }
}
