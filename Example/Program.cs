namespace Example
{
    /// <summary>
    /// One short example for each part that no runtime host loads.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            ThemeColorExample.Run();
            BrowserFilterExample.Run();
            LogOnEventsExample.Run();
            FunctionCategoryExample.Run();
            ObjectDesignExample.Run();
            GraphicHelperExample.Run();
        }
    }
}
