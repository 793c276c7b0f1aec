namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants
{
    /// <summary>
    /// Edition the application runs as; the default, Restricted, is the free edition
    /// </summary>
    public enum ApplicationMode
    {
        Restricted,
        Prohibited,
        Standard,
        Professional
    }
}
