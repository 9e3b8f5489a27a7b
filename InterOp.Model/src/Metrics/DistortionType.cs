/*
 * Names three distortion kinds, numbered 0 to 2 by declaration order.
 */
namespace InterOp.Model.Metrics
{
    public enum DistortionType : int
    {
        XFieldOfViewYDistortion,
        XFieldOfViewXDistortion,
        Radial
    }
}
