// The version constants that the product's build generates (the generator is not in the tree);
// this build gives the assembly no version, so they read 0.
internal static class Version
{
    internal const string VsVersion = "0.0";
    internal const string VsSubVersion = "0";
}
