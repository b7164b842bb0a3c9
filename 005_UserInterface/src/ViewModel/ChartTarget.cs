/*
 * Names three chart targets; an unset ChartTarget defaults to GrphOperationMode, its zero member.
 */
namespace UserInterface.ViewModel
{
    public enum ChartTarget
    {
        GrphOperationMode,
        GrphElectricalOutput,
        GrphDumpedEnergy
    }
}
