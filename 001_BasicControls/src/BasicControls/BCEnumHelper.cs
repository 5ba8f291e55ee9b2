/*
 * Reflection helpers that read attributes placed on enum members, used to find the captions and
 * text IDs of enum values.
 */
using System;
using System.Linq;
using System.Reflection;

namespace BasicControls
{
    public static class BCEnumHelper
    {
        public static Expected GetAttributeValue<T, Expected>(this Enum enumeration, Func<T, Expected> expression)
           where T : Attribute
        {
            // Looks up the field named by the value's ToString, so the value must be a single
            // named member. SingleOrDefault throws if the attribute appears twice, and a missing
            // attribute yields default(Expected), such as null or 0.
            T attribute =
                enumeration
                .GetType()
                .GetMember(enumeration.ToString())[0]
                .GetCustomAttributes(typeof(T), false)
                .Cast<T>()
                .SingleOrDefault();

            if (attribute == null)
                return default(Expected);

            return expression(attribute);
        }


        /// <summary>
        /// Returns the TextIDAttribute of the first member whose int value equals RequestedValue,
        /// or -1 when none matches.
        /// </summary>
        public static int GetTextID(Type EnumType, int RequestedValue)
        {
            Array values = Enum.GetValues(EnumType);
            
            foreach (Enum value in values)
            {
                int valueAsInt = Convert.ToInt32(value);
                if (RequestedValue == valueAsInt)
                {
                    return value.GetAttributeValue<TextIDAttribute, int>(x => x.TextID);
                }
            }

            return -1; //illegal value
        }
    }

}
