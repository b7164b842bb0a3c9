/*
 * Orders property mods by where their property names appear in the shared attribute list, the same
 * way the entry comparer orders entries.
 */
using System;
using System.Collections.Generic;

namespace RentaRa.Modding
{
    class PropertyModComparer : Comparer<PropertyMod>
    {
        List<string> attributes;

        public PropertyModComparer()
        {
            attributes = IO.AttributeInfo.Attributes;
        }

        public override int Compare(PropertyMod x, PropertyMod y)
        {
            int xIndex = attributes.IndexOf(x.PropertyName);
            int yIndex = attributes.IndexOf(y.PropertyName);

            // Names missing from the list rank -1 and sort first.
            return xIndex - yIndex;
        }
    }
}
