/*
 * Turns a bound value into an image from the ApplicationResources assembly, handing the value's
 * text to ImageConverter as the resource path; the shared Instance can serve every binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrasaVan.Converters;

namespace ApplicationResources
{
    /// <summary>
    /// Converts a path of this assembly's images, such as "Resources/new.png", to that image.
    /// </summary>
    public class ApplicationResourceExtension : IValueConverter
    {
        public static readonly ApplicationResourceExtension Instance = new ApplicationResourceExtension();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null yields null without calling ImageConverter; any other value is passed by its
            // ToString text.
            return value == null ? null : ImageConverter.ToImageSourceFromResource("ApplicationResources", value.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings work: converting an image back throws.
            throw new NotSupportedException();
        }
    }
}
