using System;
using Ellelix.Visualization.ClientControlInterop;

namespace Example
{
    /// <summary>
    /// 002: the log-on change notices that a graphic site hands to its client controls.
    /// </summary>
    static class LogOnEventsExample
    {
        public static void Run()
        {
            EventHandler<LogOnUserChangedEventArgs> userChanged = (s, e) => Console.WriteLine("User changed to {0}", e.UserId);
            userChanged(null, new LogOnUserChangedEventArgs("operator1"));
            Console.WriteLine("Domain changed to {0}", new LogOnDomainChangedEventArgs("PLANT").DomainName);
        }
    }
}
