/*
 * Names two directions: horizontal and vertical.
 */
namespace RalteTra.Excel
{
    public enum XOrientation
    {
        Horizontal,

        Vertical
    }
}
