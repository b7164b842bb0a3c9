/*
 * Extension methods that hide a grid row by giving it a height of 0 pixels and show it again at
 * one star. IsRowHidden detects only that exact 0-pixel form.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserInterface.View.RowDefinitionExtension
{
    public static class RowDefinitionExtension
    {
        public static void HideRow(this RowDefinition rowDefinition)
        {
            rowDefinition.Height = new GridLength(0, GridUnitType.Pixel);
        }

        public static bool IsRowHidden(this RowDefinition rowDefinition)
        {
            return (rowDefinition.Height.Value == 0) && (rowDefinition.Height.GridUnitType == GridUnitType.Pixel);
        }

        public static void ShowRow(this RowDefinition rowDefinition)
        {
            // Any earlier height is lost, so a row that was 50 pixels comes back as 1*.
            rowDefinition.Height = new GridLength(1, GridUnitType.Star);
        }
    }
}
