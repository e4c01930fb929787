namespace ElleLix.QuickScript.Digest
{
    /// <summary>
    /// Represents an ExitLoop statement
    /// </summary>
    public sealed class ExitLoop : ElleLix.QuickScript.Model.Statement
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExitLoop() { }
    }
}
