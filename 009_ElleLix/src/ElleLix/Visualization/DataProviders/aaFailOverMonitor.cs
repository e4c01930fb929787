/*
 * Decides when a hosting connection should switch between its primary and secondary data sources,
 * driven by a failover expression and by probe connections to the other source. The expression
 * manager delivers expression values to OnDataChange. A true value starts a delayed switcher timer
 * toward the secondary, and a false value starts one toward the primary. When a switcher fires,
 * its handler calls the hosting connection's switch method and reports the new source to the
 * connection manager. Monitor timers retry a client connection to the other source, and the
 * callback for an established connection triggers the switch. Startup registers the expression,
 * Shutdown removes it, and Dispose stops every timer and closes both probe handles.
 */
using System;
using ElleLix.Visualization.GraphicLibraryPublic;
using System.Windows.Forms;
using System.Runtime.InteropServices;


using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibrary;

namespace ElleLix.Visualization.DataProviders
{
    /// <summary>
    /// Implementing IDataChangeCallback lets the expression manager push the failover expression's
    /// value into OnDataChange. All timers are Windows Forms timers, so their Tick handlers run one
    /// at a time on the thread that pumps messages.
    /// </summary>
    public class aaFailOverMonitor : IDataChangeCallback, IDisposable
    {
        /// <summary>
        /// Supplies the configuration read throughout: the delays, the enable flags, the
        /// forced-switch flag, the expression text and both data source endpoints.
        /// </summary>
        aaAccessName m_accessname = null;

        /// <summary>
        /// Last Boolean value of the expression. It only counts once m_ExpressionInitialized is
        /// true, and OnDataChange resets it to false before every update.
        /// </summary>
        private bool m_expressionValue = false;
        /// <summary>
        /// Set by Startup even when no expression is added; used later to subscribe and, in
        /// Shutdown, to remove this object.
        /// </summary>
        IIntouchFailoverExpressionMgr m_ExpressionMgr = null;
        protected aaCalConnection m_hostingconnection = null;
        /// <summary>
        /// Works as a one-shot delay: the handler stops the timer at its end. Its interval comes
        /// from FailBackDelay.
        /// </summary>
        private Timer m_PrimaryDataSourceSwitcher = null;
        /// <summary>
        /// The same one-shot delay toward the secondary, with its interval taken from
        /// FailOverDelay.
        /// </summary>
        private Timer m_SecondaryDataSourceSwitcher = null;
        /// <summary>
        /// Defers SubscribeExpression until 100 ms after AddExpression succeeds in Startup.
        /// </summary>
        private Timer m_LateSubscriptionTimer = null;
        /// <summary>
        /// While enabled, it tries every 100 ms to open a probe connection to the primary until a
        /// handle exists.
        /// </summary>
        private Timer m_PrimaryDataSourceMonitorTimer = null;
        private Timer m_SecondaryDataSourceMonitorTimer = null;
        /// <summary>
        /// Repeats every 50 ms until the hosting connection is no longer in progress, then runs one
        /// expression check.
        /// </summary>
        private Timer m_SwitchOverOnConstantExpression = null;
        /// <summary>
        /// Held in fields, so the same delegate instances stay reachable as long as this object
        /// while probe connections made with them can still call back.
        /// </summary>
        private aaCalConnection.CallBackProc m_CalCallBack;
        private aaCalConnection.CallBackProc m_SecondaryCalCallBack;
        /// <summary>
        /// Probe handle to the primary, where 0 means none is open. It is cleared on the terminate
        /// callback, on disconnect and in Dispose.
        /// </summary>
        private int m_ConnectionHandle = 0;
        private int m_SecondaryConnectionHandle = 0;
        private aaCalConnectionManager m_CalManager = null;
        /// <summary>
        /// Set by switchtosecondary when failback monitoring is requested.
        /// SecondaryDataSourceSwitcherHandler reads it to start the primary monitor, then clears
        /// it.
        /// </summary>
        private bool m_MonitorPrimary = false;
        /// <summary>
        /// Becomes true only after a data change with a non-null value. Until then StayOnSecondary,
        /// CheckFailoverExpression and both switch paths treat the expression as false.
        /// </summary>
        private bool m_ExpressionInitialized = false;
        /// <summary>
        /// Filled by AddExpression's out parameter. When true, a one-time switch check is scheduled
        /// after subscribing, because a constant may produce no later changes.
        /// </summary>
        private bool m_isExpressionConstant = false;


        /// <summary>
        /// Closes a probe handle; every caller ignores the return value.
        /// </summary>
        [DllImport("wwclintf.dll", EntryPoint = "wwCliDisconnect", CharSet = CharSet.Auto)]
        private static extern bool CliDisconnect(int hConn);

        public aaFailOverMonitor(aaAccessName accessname, aaCalConnection CalConnection, aaCalConnectionManager CalMgr)
        {
            m_CalManager = CalMgr;
            m_accessname = accessname;
            m_hostingconnection = CalConnection;

            //Primary Data Source Switcher
            m_PrimaryDataSourceSwitcher = new Timer();
            m_PrimaryDataSourceSwitcher.Tick +=new EventHandler(PrimaryDataSourceSwitcherHandler);
            // A Windows Forms Timer rejects an Interval below 1, so a zero delay becomes 1 ms.
            // Otherwise seconds are converted to milliseconds; for example, a FailBackDelay of 5
            // gives 5000.
            if (accessname.FailBackDelay == 0)
            {
                m_PrimaryDataSourceSwitcher.Interval = 1; //wait 1 ms              
            }
            else
            {
                m_PrimaryDataSourceSwitcher.Interval = accessname.FailBackDelay * 1000;               
            }

            //Secondary Data Source Switcher
            m_SecondaryDataSourceSwitcher = new Timer();
            m_SecondaryDataSourceSwitcher.Tick += new EventHandler(SecondaryDataSourceSwitcherHandler);
            // The same conversion for failover: a FailOverDelay of 0 gives 1 ms, and 3 gives 3000
            // ms.
            if (accessname.FailOverDelay == 0)
            {
                m_SecondaryDataSourceSwitcher.Interval = 1; //wait 1 ms               
            }
            else
            {            
                m_SecondaryDataSourceSwitcher.Interval = accessname.FailOverDelay * 1000;            
            }

            //Late Subscription Timer
            m_LateSubscriptionTimer = new Timer();
            m_LateSubscriptionTimer.Tick += new EventHandler(LateSubscriptionHandler);
            m_LateSubscriptionTimer.Interval = 100;

            //Primary Data Source Monitor
            m_PrimaryDataSourceMonitorTimer = new Timer();
            m_PrimaryDataSourceMonitorTimer.Tick += new EventHandler(PrimaryDataSourceMonitorHandler);
            m_PrimaryDataSourceMonitorTimer.Interval = 100;

            //Secondary Data Source Monitor
            m_SecondaryDataSourceMonitorTimer = new Timer();
            m_SecondaryDataSourceMonitorTimer.Tick += new EventHandler(SecondaryDataSourceMonitorHandler);
            m_SecondaryDataSourceMonitorTimer.Interval = 100;


            //CAL Callbacks
            m_CalCallBack = new aaCalConnection.CallBackProc(CALCallBack);
            m_SecondaryCalCallBack = new aaCalConnection.CallBackProc(SecondaryCALCallBack);
            // No primary probe is open yet; the secondary handle keeps its default of 0.
            m_ConnectionHandle = 0;

            //If the expression is constant then switch over asycronously

            m_SwitchOverOnConstantExpression = new Timer();
            m_SwitchOverOnConstantExpression.Tick += new EventHandler(SwitchOverOnConstantHandler);
            m_SwitchOverOnConstantExpression.Interval = 50;
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization. It
        /// just logs the missed dispose.
        /// </summary>
        ~aaFailOverMonitor()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Each timer is stopped before its handler is removed so no tick fires into a
        /// half-disposed object. Open native probe connection handles are closed as well.
        /// </summary>
        public void Dispose()
        {
            if (m_PrimaryDataSourceSwitcher != null)
            {
                m_PrimaryDataSourceSwitcher.Stop();
                m_PrimaryDataSourceSwitcher.Tick -= new EventHandler(PrimaryDataSourceSwitcherHandler);
                m_PrimaryDataSourceSwitcher.Dispose();
                m_PrimaryDataSourceSwitcher = null;
            }
            if (m_SecondaryDataSourceSwitcher != null)
            {
                m_SecondaryDataSourceSwitcher.Stop();
                m_SecondaryDataSourceSwitcher.Tick -= new EventHandler(SecondaryDataSourceSwitcherHandler);
                m_SecondaryDataSourceSwitcher.Dispose();
                m_SecondaryDataSourceSwitcher = null;
            }
            if (m_LateSubscriptionTimer != null)
            {
                m_LateSubscriptionTimer.Stop();
                m_LateSubscriptionTimer.Tick -= new EventHandler(LateSubscriptionHandler);
                m_LateSubscriptionTimer.Dispose();
                m_LateSubscriptionTimer = null;
            }
            if (m_PrimaryDataSourceMonitorTimer != null)
            {
                m_PrimaryDataSourceMonitorTimer.Stop();
                m_PrimaryDataSourceMonitorTimer.Tick -= new EventHandler(PrimaryDataSourceMonitorHandler);
                m_PrimaryDataSourceMonitorTimer.Dispose();
                m_PrimaryDataSourceMonitorTimer = null;
            }
            if (m_SecondaryDataSourceMonitorTimer != null)
            {
                m_SecondaryDataSourceMonitorTimer.Stop();
                m_SecondaryDataSourceMonitorTimer.Tick -= new EventHandler(SecondaryDataSourceMonitorHandler);
                m_SecondaryDataSourceMonitorTimer.Dispose();
                m_SecondaryDataSourceMonitorTimer = null;
            }
            if (m_SwitchOverOnConstantExpression != null)
            {
                m_SwitchOverOnConstantExpression.Stop();
                m_SwitchOverOnConstantExpression.Tick -= new EventHandler(SwitchOverOnConstantHandler);
                m_SwitchOverOnConstantExpression.Dispose();
                m_SwitchOverOnConstantExpression = null;
            }
            // The probe handles are closed after the monitor timers are gone, so no later tick can
            // open a new one.
            if (m_ConnectionHandle != 0)
            {
                CliDisconnect(m_ConnectionHandle);
                m_ConnectionHandle = 0;
            }
            if (m_SecondaryConnectionHandle != 0)
            {
                CliDisconnect(m_SecondaryConnectionHandle);
                m_SecondaryConnectionHandle = 0;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Registers the expression only for a secondary data source with non-empty expression text
        /// and a non-null manager. Subscription is deferred to the late-subscription timer.
        /// </summary>
        public void Startup(IIntouchFailoverExpressionMgr ExpressionMgr)
        {
            m_ExpressionMgr = ExpressionMgr;
            // Only enable failover expressions on secondary data sources.
            if (m_accessname.IsSecondaryDataSource && m_accessname.FailOverExpression != string.Empty && ExpressionMgr != null)
            {
                // Only a successful add starts the late subscription. On failure the timer never
                // starts, so no subscription or constant check follows.
                if (ExpressionMgr.AddExpression(m_accessname.FailOverExpression, this, out m_isExpressionConstant))
                {
                    if (m_LateSubscriptionTimer != null)
                    {
                        m_LateSubscriptionTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Every call moves toward one source: a true value toward the secondary, while false, a
        /// null vtq or a null value moves toward the primary. A null update does not mark the
        /// expression initialized.
        /// </summary>
        public void OnDataChange(int p_dataSourceID, aaVTQ vtq, ref aaDataStatus mxStatus, string description)
        {
            try
            {
                m_expressionValue = false;
                if ((vtq != null) && (vtq.m_value != null))
                {
                    m_expressionValue = vtq.m_value.Boolean;
                    m_ExpressionInitialized = true;
                }

                // Before starting one direction, the pending switcher for the other direction is
                // stopped, so a delayed switch in that direction cannot fire afterwards.
                if (m_expressionValue == true)
                {
                    if (m_PrimaryDataSourceSwitcher.Enabled == true)
                    {
                        m_PrimaryDataSourceSwitcher.Stop();
                    }
                    Logger.LogTrace("switching to secondary on expression true");
                    // Passing false asks for no primary monitoring after the switch.
                    switchtosecondary(false);
                }
                else
                {
                    if (m_SecondaryDataSourceSwitcher.Enabled == true)
                    {
                        m_SecondaryDataSourceSwitcher.Stop();
                    }
                    Logger.LogTrace("switching back to primary on expression false");
                    // Passing false marks this as a switch that did not come from a disconnect, so
                    // a running primary monitor does not cancel it.
                    switchtoprimary(false);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
        }   

        /// <summary>
        /// Cancels any pending delayed switch in both directions. The null checks keep it usable
        /// after Dispose has cleared the timers.
        /// </summary>
        internal void StopDataSourceSwitch()
        {
            
            if (m_SecondaryDataSourceSwitcher != null)
            {
                if (m_SecondaryDataSourceSwitcher.Enabled == true)
                {
                    m_SecondaryDataSourceSwitcher.Stop();
                }
            }

            if (m_PrimaryDataSourceSwitcher != null)
            {
                if (m_PrimaryDataSourceSwitcher.Enabled == true)
                {
                    m_PrimaryDataSourceSwitcher.Stop();
                }
            }
            return;
        }

        /// <summary>
        /// Only ever pushes toward the secondary. A false or uninitialized expression leaves
        /// everything unchanged here.
        /// </summary>
        internal void CheckFailoverExpression()
        {
            if (m_ExpressionInitialized == true)
            {
                try
                {
                    if (m_expressionValue == true)
                    {
                        Logger.LogTrace("force switching to secondary on expression true");
                        switchtosecondary(false);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Returns true only when a value has arrived and it is true. Before the first data change,
        /// it returns false.
        /// </summary>
        internal bool StayOnSecondary()
        {
            bool bRetVal = false;
            try
            {
                if (m_ExpressionInitialized == true)
                {
                    if (m_expressionValue == true)
                    {
                        bRetVal = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
            return bRetVal;
        }

        public virtual void Shutdown()
        {
            if (m_ExpressionMgr != null)
            {
                m_ExpressionMgr.RemoveExpression(this);
            }
        }

        /// <summary>
        /// Returns true only when this call started the primary switcher. A disconnect-driven call
        /// while the primary monitor runs returns false at once. Example: FailOverEnable is true,
        /// FailBackEnable is false, the current source is Secondary and there is no forced switch.
        /// Here a normal call starts nothing, but a call from a disconnect starts the switch.
        /// </summary>
        public virtual bool switchtoprimary(bool CallFromDisconnect)
        {
            bool bPrimaryDataSourceWillConnect = false;  
            if (m_hostingconnection != null)
            {
                if (m_PrimaryDataSourceMonitorTimer.Enabled == true)
                {
                    if (CallFromDisconnect == true)
                    {
                        //don't switch, connecting to the primary datasource
                        return bPrimaryDataSourceWillConnect;
                    }
                }
                if (m_accessname.ForcedSwitch == true || (m_accessname.FailOverEnable && m_accessname.FailBackEnable) || 
                    (m_hostingconnection.currentdatasource == DATASOURCE.Primary) || (CallFromDisconnect && (m_hostingconnection.currentdatasource == DATASOURCE.Secondary) && m_accessname.FailOverEnable))
                {
                    // An already running switcher is not restarted, so its delay is not reset, and
                    // the method returns false.
                    if (m_PrimaryDataSourceSwitcher.Enabled == false)
                    {
                        Logger.LogTrace("start to switch to primary");
                        m_PrimaryDataSourceSwitcher.Start();
                        bPrimaryDataSourceWillConnect = true;  
                    }
                }

                // Stop looking for the primary, if we are monitoring
                if (m_PrimaryDataSourceMonitorTimer.Enabled == true)
                {
                    Logger.LogTrace("stop monitoring primary data source");
                    m_PrimaryDataSourceMonitorTimer.Stop();
                }
                // Start polling for the secondary only if we are still monitoring the secondary Data source, 
                // but only if we are in a fail-over configuration.
                bool bSecondaryExpression = false;
                if (m_ExpressionInitialized == true)
                {
                    bSecondaryExpression = m_expressionValue;
                }
                // With a true expression and failover enabled, probing the secondary resumes, and
                // its connect callback can later switch back.
                if (bSecondaryExpression == true && m_SecondaryDataSourceMonitorTimer != null && m_accessname.FailOverEnable)
                {
                    Logger.LogTrace("start monitor secondary data source");
                    m_SecondaryDataSourceMonitorTimer.Start();
                }
            }
            return bPrimaryDataSourceWillConnect;
        }

        /// <summary>
        /// Returns true right away, starting nothing, while the secondary monitor runs. Otherwise
        /// it returns true only when this call started the secondary switcher.
        /// </summary>
        public virtual bool switchtosecondary(bool monitorprimary)
        {
            bool bSecondaryDataSourceWillConnect = false;
    
            // Reset on every call, so a monitoring request from an earlier call does not carry
            // over into this one.
            m_MonitorPrimary = false;
            if (m_SecondaryDataSourceMonitorTimer.Enabled == true)
            {
                return true;  
            }               
             // Only enable failover behaviors if we are allowed to fail over.
            if (m_hostingconnection != null && m_accessname.FailOverEnable)
            {
                if (m_SecondaryDataSourceSwitcher.Enabled == false)
                {
                    Logger.LogTrace("start to switch to secondary data source");
                    m_SecondaryDataSourceSwitcher.Start();  
                    bSecondaryDataSourceWillConnect = true;                  
                }
                // This only sets a flag. The primary monitor starts in the switcher handler, and
                // only if that handler runs while the current source is Primary.
                if (monitorprimary == true && m_PrimaryDataSourceMonitorTimer != null && m_accessname.FailBackEnable)
                {
                    Logger.LogTrace("start monitor primary data source");
                    m_MonitorPrimary = true; 
                }
            }

            return bSecondaryDataSourceWillConnect;
        }

        /// <summary>
        /// Closes any primary probe first. It switches only when the current source is Secondary
        /// and no forced switch is set, and it always stops its own timer to stay one-shot.
        /// </summary>
        internal void PrimaryDataSourceSwitcherHandler(Object sender, EventArgs e)
        {
            if (m_ConnectionHandle != 0)
            {
                CliDisconnect(m_ConnectionHandle);
                m_ConnectionHandle = 0;
            }
            if (m_hostingconnection.currentdatasource == DATASOURCE.Secondary)
            {
                if (m_hostingconnection.accessname.ForcedSwitch != true)
                {
                    bool success = m_hostingconnection.SwitchToPrimaryDataSource();
                    if (m_hostingconnection.accessname != null)
                    {
                        if (success == true)
                        {
                            m_hostingconnection.accessname.ForcedSwitch = false;
                        }
                        if (m_CalManager != null)
                        {
                            // The connection manager is told the source is Primary whether or not
                            // the switch succeeded.
                            m_CalManager.SetDataSource(m_hostingconnection.accessname.AccName, DATASOURCE.Primary, false);
                        }
                    }
                }
            }            
            m_PrimaryDataSourceSwitcher.Stop();
        }

        /// <summary>
        /// Mirrors the primary handler: it closes the secondary probe and switches only when the
        /// current source is Primary. It then starts primary monitoring if that was requested.
        /// </summary>
        internal void SecondaryDataSourceSwitcherHandler(Object sender, EventArgs e)
        {
            if (m_SecondaryConnectionHandle != 0)
            {
                CliDisconnect(m_SecondaryConnectionHandle);
                m_SecondaryConnectionHandle = 0;
            }
            if (m_hostingconnection != null)
            {
                if (m_hostingconnection.currentdatasource == DATASOURCE.Primary)
                {
                    bool success = m_hostingconnection.SwitchToSecondaryDataSource();
                    if (m_hostingconnection.accessname != null)
                    {
                        if (success == true)
                        {
                            m_hostingconnection.accessname.ForcedSwitch = false;
                        }
                        if (m_CalManager != null)
                        {
                            m_CalManager.SetDataSource(m_hostingconnection.accessname.AccName, DATASOURCE.Secondary, false);
                        }
                    }
                    if (m_MonitorPrimary)
                    {
                        m_PrimaryDataSourceMonitorTimer.Start();
                    }
                }
            }			
            // Stopping the timer and clearing the flag on every path keeps the handler one-shot
            // and the monitoring request single-use.
            m_SecondaryDataSourceSwitcher.Stop();
            m_MonitorPrimary = false;
        }

        internal void LateSubscriptionHandler(Object sender, EventArgs e)
        {
            // Stopped first, so the subscription happens only once per start.
            m_LateSubscriptionTimer.Stop();

            if (m_ExpressionMgr != null)
            {
                m_ExpressionMgr.SubscribeExpression(this);
            }

            if (m_ExpressionMgr != null && m_isExpressionConstant == true)
            {
                if (m_SwitchOverOnConstantExpression != null)
                {
                    m_SwitchOverOnConstantExpression.Start();
                }
            }
        }

        internal void SwitchOverOnConstantHandler(Object sender, EventArgs e)
        {
            // While the hosting connection is still connecting, the tick returns and the 50 ms
            // timer retries.
            if (m_hostingconnection != null && m_hostingconnection.connectionstatus != ConnectionState.ConnectionInProgress)
            {
                // We can stop trying to switch over if the connection is not is in-progress.
                m_SwitchOverOnConstantExpression.Stop();
                CheckFailoverExpression();
            }
        }

        /// <summary>
        /// Opens a connection only when no handle is held, so ticks do nothing until the terminate
        /// callback resets the handle to 0.
        /// </summary>
        internal void PrimaryDataSourceMonitorHandler(Object sender, EventArgs e)
        {
            if (m_ConnectionHandle == 0)
            {
                m_ConnectionHandle = aaCalConnection.ClientConnect(
                    m_accessname.PrimaryDataSource.ConnectionType, 
                    m_accessname.PrimaryDataSource.NodeName, 
                    m_accessname.PrimaryDataSource.ApplicationName, 
                    m_accessname.PrimaryDataSource.TopicName, 
                    IntPtr.Zero, m_CalCallBack);
            }
        }

        /// <summary>
        /// The same retry for the secondary, using the secondary endpoint and callback.
        /// </summary>
        internal void SecondaryDataSourceMonitorHandler(Object sender, EventArgs e)
        {
            if (m_SecondaryConnectionHandle == 0)
            {
                m_SecondaryConnectionHandle = aaCalConnection.ClientConnect(
                    m_accessname.SecondaryDataSource.ConnectionType, 
                    m_accessname.SecondaryDataSource.NodeName, 
                    m_accessname.SecondaryDataSource.ApplicationName, 
                    m_accessname.SecondaryDataSource.TopicName, 
                    IntPtr.Zero, m_SecondaryCalCallBack);
            }
        }

        /// <summary>
        /// An established primary probe triggers the switch back to the primary and ends
        /// monitoring. A terminated probe clears the handle so the next monitor tick reconnects.
        /// </summary>
        internal void CALCallBack(Int32 hConn, Int32 lEvent, IntPtr pEvtData, IntPtr pAppData)
        {
            try
            {
                switch (lEvent)
                {
                    case (int)aaCalConnection.CallBackReasons.advConnEstablish:
                        //go to the primary.
                        switchtoprimary(false);
                        // switchtoprimary has already stopped this timer when it was running;
                        // stopping it again here costs nothing.
                        if (m_PrimaryDataSourceMonitorTimer != null)
                        {
                            m_PrimaryDataSourceMonitorTimer.Stop();
                        }
                        break;
                    case (int)aaCalConnection.CallBackReasons.advConnTerminate:
                        m_ConnectionHandle = 0;
                        break;
                }
                            
            }
            catch (Exception ex)
            {
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// An established secondary probe ends monitoring, and it switches only when the expression
        /// is initialized and true. A terminated probe clears the handle.
        /// </summary>
        internal void SecondaryCALCallBack(Int32 hConn, Int32 lEvent, IntPtr pEvtData, IntPtr pAppData)
        {
            try
            {
                bool SecondaryExpressionActive = false;
                
                switch (lEvent)
                {
                    case (int)aaCalConnection.CallBackReasons.advConnEstablish:
                        SecondaryExpressionActive = false;
                        if (m_ExpressionInitialized == true)
                        {
                            SecondaryExpressionActive = m_expressionValue;
                        }
                        if (m_SecondaryDataSourceMonitorTimer != null)
                        {
                            m_SecondaryDataSourceMonitorTimer.Stop();
                        }
                        //go the the secondary if the expression is true.
                        if (SecondaryExpressionActive == true)
                        {
                            switchtosecondary(false);
                        }
                        break;
                    case (int)aaCalConnection.CallBackReasons.advConnTerminate:
                        m_SecondaryConnectionHandle = 0;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
            }
        }

        /// <summary>
        /// Unlike the secondary variant, this also closes the open probe handle.
        /// </summary>
        internal void DisablePrimaryDataSourceMonitor()
        {
            if (m_PrimaryDataSourceMonitorTimer != null)
            {
                if (m_PrimaryDataSourceMonitorTimer.Enabled == true)
                {
                    m_PrimaryDataSourceMonitorTimer.Stop();
                }
            }
            if (m_ConnectionHandle != 0)
            {
                CliDisconnect(m_ConnectionHandle);
                m_ConnectionHandle = 0;
            }
        }   

        /// <summary>
        /// Only stops the timer. An open secondary probe handle stays open until the secondary
        /// switcher handler or Dispose closes it.
        /// </summary>
        internal void DisableSecDataSourceMonitor()
        {
            if (m_SecondaryDataSourceMonitorTimer != null)
            {
                if (m_SecondaryDataSourceMonitorTimer.Enabled == true)
                {
                    m_SecondaryDataSourceMonitorTimer.Stop();
                }
            }
        }
    }
}
