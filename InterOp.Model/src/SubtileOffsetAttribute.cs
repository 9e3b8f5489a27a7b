/*
 * Empty marker attributes with no members; TableEntry tags properties with them, such as
 * per-channel and per-base arrays.
 */
using System;

namespace InterOp.Model
{
    public class ChannelAttribute : Attribute
    {
    }

    public class BaseAttribute : Attribute
    {
    }

    public class AffineTransformAttribute : Attribute
    {
    }

    public class SubtileOffsetAttribute : Attribute
    {
    }

    public class ColorMatrixAttribute : Attribute
    {
    }

    public class RalnedexUseOnlyAttribute : Attribute
    {
    }
}
