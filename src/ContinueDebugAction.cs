namespace Procedures.Action
{
    /// <summary>
    /// What the user chose in the debug window.
    /// </summary>
    public enum ContinueDebugAction
    {
        Continue,
        NextStep,
        Stop
    }
}
