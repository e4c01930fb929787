// 
// Summary:
//     
//     Represents the state of the connection.


namespace ElleLix.Visualization.DataProviders
{
    /// <summary>
    /// Values start at 1, so a default-initialized field holds 0, which matches no named state.
    /// </summary>
    public enum ConnectionState
    {
        ////Connection is Completed        
        Connected = 1,
        ////Connection is in Progress
        ConnectionInProgress = 2,
        ////Connection is Dropped
        Disconnected = 3,
        ////Switching Is In Progress
        Switching = 4
    }
}
