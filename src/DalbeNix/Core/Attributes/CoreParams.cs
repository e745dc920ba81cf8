namespace DalbeNix.Core.Attributes
{
    /// <summary>
    /// Scripting symbols of the framework's optional modules.
    /// </summary>
    public static class CoreParams
    {
        public const string REMOTE_CONFIG = "REMOTE_CONFIG";
    }
}
