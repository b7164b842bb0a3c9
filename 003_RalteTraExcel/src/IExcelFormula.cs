/*
 * Contract for a formula that exposes its function name and its text form.
 */
namespace RalteTra.Excel
{
    public interface IExcelFormula
    {
        string FunctionName { get; }

        string ToString();
    }
}
