namespace VSTools.Generators.UnitTests.Core
{
    /// <summary>
    /// Markers that Header and Setup write into the output and Footer replaces.
    /// </summary>
    public static class PlaceHolders
    {
        public const string USES_PLACE_HOLDER = "//<USES_PLACE_HOLDER>";
        public const string PRIVATE_VARIABLES_PLACE_HOLDER = "//<PRIVATE_VARIABLES_PLACE_HOLDER>";
        public const string SETUP_PLACE_HOLDER = "//<SETUP_PLACE_HOLDER";
    }
}
