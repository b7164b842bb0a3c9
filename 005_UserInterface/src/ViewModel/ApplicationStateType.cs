/*
 * Lists three application states; Default is the zero value, so unset fields read as Default.
 */
namespace UserInterface.ViewModel
{
    public enum ApplicationStateType
    {
        Default,
        Working,
        Busy
    }
}
