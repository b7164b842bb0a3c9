using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace DrasaVanUI.ComponentModel
{
    /// <summary>
    /// Texts of the program's string resources (assembly ApplicationResources) by key.
    /// </summary>
    internal static class ResourceText
    {
        private static readonly Lazy<ResourceManager> Manager = new Lazy<ResourceManager>(() =>
            new ResourceManager("ApplicationResources.Properties.Resources", Assembly.Load("ApplicationResources")));

        /// <summary>
        /// The text of the key; the key itself when there is no such text.
        /// </summary>
        public static string Get(string key)
        {
            return Manager.Value.GetString(key) ?? key;
        }
    }

    /// <summary>
    /// A display name given by a key of the program's string resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Event)]
    public class DisplayNameI18NAttribute : DisplayNameAttribute
    {
        public DisplayNameI18NAttribute(string key)
            : base(key)
        {
        }

        public override string DisplayName
        {
            get { return ResourceText.Get(DisplayNameValue); }
        }
    }

    /// <summary>
    /// A category given by a key of the program's string resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CategoryI18NAttribute : CategoryAttribute
    {
        public CategoryI18NAttribute(string key)
            : base(key)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return ResourceText.Get(value);
        }
    }

    /// <summary>
    /// A description given by a key of the program's string resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionI18NAttribute : DescriptionAttribute
    {
        public DescriptionI18NAttribute(string key)
            : base(key)
        {
        }

        public override string Description
        {
            get { return ResourceText.Get(DescriptionValue); }
        }
    }
}
