// Stand-in for the product's external logger (a logging service outside these folders): the
// messages go to the trace listeners, prefixed with the identity name set last.
using System.Diagnostics;

public class Logger
{
    private static string IdentityName = "";

    public Logger()
    {
    }

    public static void LogSetIdentityName(string name)
    {
        IdentityName = name;
    }

    public static void LogWarning(string message)
    {
        Trace.WriteLine(IdentityName + ": warning: " + message);
    }

    public static void LogError(string message)
    {
        Trace.WriteLine(IdentityName + ": error: " + message);
    }
}
