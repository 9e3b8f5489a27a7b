/*
 * Declares the delegate signature for the profiler's profiling events.
 */
namespace Ralnedex.InterOp.Common
{
    public delegate void ProfileEventHandler(object sender, ProfileEventArgs args);
}
