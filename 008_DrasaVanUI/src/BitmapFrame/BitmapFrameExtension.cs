using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrasaVanUI.BitmapFrame
{
    /// <summary>
    /// Resizing of images for icons.
    /// </summary>
    public static class BitmapFrameExtension
    {
        /// <summary>
        /// The image drawn into a width x height bitmap, inside a blank border of margin pixels.
        /// </summary>
        public static ImageSource Resize(this ImageSource source, int width, int height, int margin = 0)
        {
            var drawing = new ImageDrawing(source, new Rect(margin, margin, width - 2 * margin, height - 2 * margin));
            var group = new DrawingGroup();
            RenderOptions.SetBitmapScalingMode(group, BitmapScalingMode.HighQuality);
            group.Children.Add(drawing);

            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawDrawing(group);
            }

            var target = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Default);
            target.Render(visual);
            return System.Windows.Media.Imaging.BitmapFrame.Create(target);
        }
    }
}
