/*
 * Holds the fixed, ordered list of attribute names that the comparers use as their sort order, and
 * defines the exception raised when a named property may not be edited at a given path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.IO
{
    static class AttributeInfo
    {
        /// <summary>
        /// Returns a fresh copy on each call, so callers cannot reorder or change the shared list.
        /// </summary>
        public static List<string> Attributes
        {
            get { return AttributeInfo.attributes.ToList(); }
        }

        /// <summary>
        /// Each name's position is its sort rank: "type" ranks 0, "id" ranks 1, and so on.
        /// </summary>
        static List<string> attributes = new List<string>()
        {
            "type", "id", "group", "label",
            "readonly", "visible", "visibilitysource",
            "max", "min", "scale",
            "isauto", "isautosource", "valuesource", "value",
            "unit",
            "imagesource", "imageopacity", "imagewidth", "imagehorizontalalignment",
            "description", 
            "groups", "variables", "structures"
        };
    }

    public class ModException : ApplicationException
    {
        public string Path { get; private set; }
        public string PropertyName { get; private set; }

        public ModException(string propertyName, string path)
            : this(propertyName, path, null)
        {
        }

        public ModException(string propertyName, string path, Exception innerException)
            : base(GetMessage(propertyName, path), innerException)
        {
            this.PropertyName = propertyName;
            this.Path = path;
        }

        private static string GetMessage(string propertyName, string path)
        {
            return string.Format("The property {0} is not editable in {1}", propertyName, path);
        }
    }
}
