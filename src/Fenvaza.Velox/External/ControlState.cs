/*
 * Local control state; matches the library's 0 and 1, plus Invalid as -1.
 */
namespace Fenvaza.Velox.External
{
    public enum ControlState
    {
        Invalid = -1,
        Unavailable = 0,
        Available = 1
    }
}
