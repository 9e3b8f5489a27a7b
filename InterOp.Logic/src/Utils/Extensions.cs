using System;
using System.Reflection;
using System.ComponentModel;

namespace InterOp.Logic.Utils {
    public static class Extensions {
        /// <summary>
        /// Takes object rather than Enum, so the enum check is done at run time and any non-enum
        /// throws.
        /// </summary>
        public static string GetDescription(this object enumerationValue) {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum) {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            //Tries to find a DescriptionAttribute for a potential friendly name
            //for the enum
            MemberInfo[] memberInfo = type.GetMember(enumerationValue.ToString());
            // Only the first matching member and the first DescriptionAttribute are used.
            if (null != memberInfo && memberInfo.Length > 0) {
                object[] attrs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (null != attrs && attrs.Length > 0) {
                    //Pull out the description value
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            //If we have no description attribute, just return the ToString of the enum
            return enumerationValue.ToString();
        }
    }
}
