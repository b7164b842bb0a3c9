using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrasaVan.Converters
{
    /// <summary>
    /// Images from assembly resources and conversions between the two kinds of colour.
    /// </summary>
    public static class ImageConverter
    {
        /// <summary>
        /// The image stored as a WPF Resource at path in the named assembly.
        /// </summary>
        public static ImageSource ToImageSourceFromResource(string assembly, string path)
        {
            var uri = new Uri(string.Format("pack://application:,,,/{0};component/{1}", assembly, path.TrimStart('/')));
            return new BitmapImage(uri);
        }

        public static Color ToColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// A colour written as WPF writes it ("#AARRGGBB", "#RRGGBB" or a name).
        /// </summary>
        public static System.Drawing.Color ToColor(string color)
        {
            var value = (Color)ColorConverter.ConvertFromString(color);
            return System.Drawing.Color.FromArgb(value.A, value.R, value.G, value.B);
        }
    }
}
