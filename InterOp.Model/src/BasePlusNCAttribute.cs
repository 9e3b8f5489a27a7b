/*
 * Declares an empty marker attribute; without AttributeUsage, default applicability rules apply.
 */
using System;

namespace InterOp.Model
{
    public class BasePlusNCAttribute : Attribute
    {
        public BasePlusNCAttribute() : base()
        {
        }
    }
}
