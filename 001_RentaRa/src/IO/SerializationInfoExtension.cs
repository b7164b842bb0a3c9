/*
 * Helpers for SerializationInfo: one stores a string value converted to a target type, and the
 * other copies the stored entries into a list that callers can then sort.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RentaRa.IO
{
    public static class SerializationInfoExtension
    {
        public static void AddValue(this SerializationInfo info, string name, string value, Type objectType, IFormatterConverter converter)
        {
            try
            {
                // Only int, double, bool and DateTime go through the converter; any other type is
                // stored as the raw string.
                if (objectType == typeof(int))
                {
                    info.AddValue(name, converter.ToInt32(value));
                }
                else if (objectType == typeof(double))
                {
                    info.AddValue(name, converter.ToDouble(value));
                }
                else if (objectType == typeof(bool))
                {
                    info.AddValue(name, converter.ToBoolean(value));
                }
                else if (objectType == typeof(DateTime))
                {
                    info.AddValue(name, converter.ToDateTime(value));
                }
                else
                {
                    info.AddValue(name, value);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try is rewrapped with the field name and raw
                // value, and the original is kept as the inner exception.
                throw new ApplicationException(string.Format(
                    "Invalid conversion for field \"{0}\" and value \"{1}\".",
                    name,
                    value),
                    ex);
            }
        }

        public static List<SerializationEntry> ToList(this SerializationInfo info)
        {
            // Capacity is preset to the member count, and entries are added in the enumerator's
            // order.
            List<SerializationEntry> list = new List<SerializationEntry>(info.MemberCount);

            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while(enumerator.MoveNext())
            {
                list.Add(enumerator.Current);
            }

            return list;
        }
    }
}
