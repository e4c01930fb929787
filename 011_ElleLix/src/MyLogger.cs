/// <summary>
/// Subclasses Logger, adding no members beyond an empty parameterless constructor.
/// </summary>
internal class MyLogger : Logger
{
    public MyLogger()
    {
    }
}
