/*
 * Orders serialization entries by where their names appear in the shared attribute list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RentaRa.IO
{
    class SerializationEntryComparer : Comparer<SerializationEntry>
    {
        List<string> attributes;

        public SerializationEntryComparer()
        {
            attributes = AttributeInfo.Attributes;
        }

        public override int Compare(SerializationEntry x, SerializationEntry y)
        {
            int xIndex = attributes.IndexOf(x.Name);
            int yIndex = attributes.IndexOf(y.Name);

            // Unknown names get -1 and sort first; "id" (1) against "label" (3) gives -2, which
            // places "id" first.
            return xIndex - yIndex;
        }
    }
}
