using System;
using System.Collections.Generic;
using System.Drawing;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// Process-wide source of chart colours that hands out every base colour once, in random order,
    /// before any colour repeats.
    /// </summary>
    public sealed class ColorPalete
    {
        private static volatile ColorPalete instance;

        private static object syncRoot = new Object();

        private Random generator;

        public static ColorPalete Instance
        {
            get
            {
                // Double-checked locking; the volatile field keeps another thread from seeing a
                // partly built instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ColorPalete();
                    }
                }

                return instance;
            }
        }

        private List<Color> basePalete = new List<Color>();

        private List<Color> palete = new List<Color>();
        
        private ColorPalete()
        {
            // Seeding from the current millisecond gives a different order on each run, though
            // only 1000 seeds are possible.
            generator = new Random(DateTime.Now.Millisecond);

            FillBasePalete();
            CopyPalete();
        }

        /// <summary>
        /// Gets color of the generated color.
        /// </summary>
        /// <returns>The color that was generated.</returns>
        public System.Drawing.Color GetColor()
        {
            // Once every colour has been handed out, the list is refilled from the base palette.
            if (palete.Count == 0)
            {
                CopyPalete();
            }

            int index = GenerateIndex();

            var color = palete[index];
            palete.RemoveAt(index);

            return color;
        }

        /// <summary>
        /// Copies remained base color pallet.
        /// </summary>
        private void CopyPalete()
        {
            basePalete.ForEach(x => 
            {
                palete.Add(x);                
            });
        }


        /// <summary>
        /// Fills the base color pallet.
        /// </summary>
        private void FillBasePalete()
        {
            // Steps of 32 on each channel give 8 levels (0..224), so the base palette holds 8 x 8
            // x 8 = 512 colours; pure 255 is never reached.
            for (int red = 0; red < 256; red = red + (256 / 8))
            {
                for (int green = 0; green < 256; green = green + (256 / 8))
                {
                    for (int blue = 0; blue < 256; blue = blue + (256 / 8))
                    {
                        basePalete.Add(FromArgb(red, green, blue));
                    }
                }
            }
        }

        /// <summary>
        /// Construct a Color with the supplied RGB values
        /// </summary>
        /// <param name="red">The red value, in the range 0-255.
        /// Values above this range are clamped to 255.</param>
        /// <param name="green">The green value, in the range 0-255.
        /// Values above this range are clamped to 255.</param>
        /// <param name="blue">The blue value, in the range 0-255.
        /// Values above this range are clamped to 255.</param>
        /// <returns>The Color with the specified RGB values.</returns>
        private Color FromArgb(int red, int green, int blue)
        {
            int r = (red >= 255 ? 255 : red);
            int g = (green >= 255 ? 255 : green);
            int b = (blue >= 255 ? 255 : blue);

            return Color.FromArgb(r, g, b);
        }


        /// <summary>
        /// Gets the index of used color in the pallete.
        /// </summary>
        /// <returns>Index of color;</returns>
        private int GenerateIndex()
        {
            // The upper bound of Random.Next is exclusive, so every colour left can be picked.
            return generator.Next(0, palete.Count);
        }
    }
}
