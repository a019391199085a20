/*
 * Compile-time constants that identify the source revision, build time and version, plus a
 * public-build flag.
 */
namespace LandeRo
{
    public static class BuildInfo
    {
        public const string SourceVersion = "cs:15009";
        public const string BuildDate = "2024-09-03-09:30:49";
        public const string BuildVersion = "0.5.15009";
        public const int BuildVersionInt = 515009;
        public const bool IsPublic = true;
    }
}
