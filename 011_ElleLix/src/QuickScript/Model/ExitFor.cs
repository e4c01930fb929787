namespace ElleLix.QuickScript.Model
{
    /// <summary>Exit statement for exiting a for loop</summary>
    public sealed class ExitFor : Statement 
    {
        /// <summary>
        /// Carries no data. It only marks where a For loop is left.
        /// </summary>
        public ExitFor() {}
    }
}
