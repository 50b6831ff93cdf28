namespace Fenvaza.Velox.External
{
    public enum ControlState
    {
        Unavailable = 0,
        Available = 1
    }
}
