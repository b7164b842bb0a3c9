/*
 * Contract for editing a chart: delete it or a named series, resize every series, or set a series'
 * X and Y ranges.
 */
namespace RalteTra.Excel
{
    public interface IExcelChart
    {
        string Group { get; set; }

        void DeleteChart();

        void DeleteSerie(string serieName);

        void ResizeAllSeries(int size);

        void SerieValues(string serieName, IRange rangeX, IRange rangeY);
    }
}
