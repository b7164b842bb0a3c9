/*
 * Three visibility states, used by a sheet's Visibility property.
 */
namespace RalteTra.Excel
{
    public enum XVisibility
    {
        Visible,

        Hidden,

        VeryHidden
    }
}
