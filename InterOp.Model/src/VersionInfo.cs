/*
 * Exposes the library version as a compile-time constant string, copied into callers when they
 * compile.
 */
namespace InterOp.Model
{
    public class VersionInfo
    {
        public const string VersionString = "1.2.1";
    }
}
