using System;

namespace Ralnedex.InterOp.Common
{
	/// <summary>
	/// Use this attribute on an assembly, class, or class member that you would like to exclude from the Dotfuscator
	/// obfuscation process.
	/// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ExcludeFromObfuscationAttribute : Attribute
    {
        /// <summary>
        /// Specifies whether subclasses and class members (if applicable) are also excluded from obfuscation.
        /// </summary>
        public enum InheritanceSemantics
        {
            Shallow = 0,
            Deep = 1
        }

		private InheritanceSemantics _inheritance;

        /// <summary>
        /// Instantiates an ExcludeFromObfuscationAttribute with deep inheritance semantics
        /// </summary>
        public ExcludeFromObfuscationAttribute()
        {
            // The parameterless form applies Deep, so the bare use on ITableEventObserver also
            // covers its members and anything derived from it.
            _inheritance = InheritanceSemantics.Deep;
        }

        /// <summary>
        /// Instantiates an ExcludeFromObfuscationAttribute with the specified inheritance
        /// semantics.
        /// </summary>
        /// <param name="inheritance">The desired inheritance semantics.</param>
        public ExcludeFromObfuscationAttribute(InheritanceSemantics inheritance)
        {
            _inheritance = inheritance;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Prints the runtime type name followed by the semantics name, ending in "Deep" or
            // "Shallow". A numeric value outside the enum has no name, so the second part comes
            // out empty.
            return string.Format("{0} {1}", this.GetType().ToString(), Enum.GetName(typeof(InheritanceSemantics), _inheritance));
        }

        /// <summary>
        /// The inheritance semantics for the obfuscation exclusion.
        /// </summary>
        public InheritanceSemantics Inheritance
        {
            get { return _inheritance; }
        }
    }
}
