namespace WelmeLio.Core.Data.Model.Common
{
    /// <summary>
    /// What kind of change a delta read delivers
    /// </summary>
    public enum DeltaChange
    {
        Reload,
        Partial,
        Cleared
    }
}
