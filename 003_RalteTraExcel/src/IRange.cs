/*
 * Contract for a range whose text form comes through ToString.
 */
namespace RalteTra.Excel
{
    public interface IRange
    {
        string ToString();
    }
}
