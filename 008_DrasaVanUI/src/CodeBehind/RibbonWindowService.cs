using System;
using System.Windows;

namespace DrasaVanUI.CodeBehind
{
    /// <summary>
    /// Helpers for ribbon windows.
    /// </summary>
    public static class RibbonWindowService
    {
        /// <summary>
        /// A maximized window reaches past the screen by its resize border, which cuts off the
        /// ribbon's title; while maximized, the window gets that border back as thickness.
        /// </summary>
        public static void FixMaximizedWindowTitle(Window window)
        {
            EventHandler update = (sender, e) =>
            {
                window.BorderThickness = window.WindowState == WindowState.Maximized
                    ? SystemParameters.WindowResizeBorderThickness
                    : new Thickness(0);
            };
            window.StateChanged += update;
            update(window, EventArgs.Empty);
        }
    }
}
