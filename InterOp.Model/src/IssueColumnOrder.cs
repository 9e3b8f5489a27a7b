/*
 * Numbers the issue columns 0 to 4 in declaration order.
 */
namespace InterOp.Model
{
    public enum IssueColumnOrder : int
    {
        ZeroRawClusterCount,
        ZeroPfClusterCount,
        ZeroContrastMetrics,
        ZeroP90,
        RegistrationFailure
    }
}
