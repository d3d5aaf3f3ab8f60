using System;
using System.Net;
using System.Threading;
using intfs;
using SystemOptimizer.Helpers;
using SystemOptimizer.Logic.Analytics.DataTypes;

namespace SystemOptimizer.Logic.Analytics
{
    /// <summary>
    /// Statistics client. Each event goes, off the calling thread, to the statistics address of the
    /// licence server (RegEngine.ServerAddress); a failed send is dropped.
    /// Protocol: HTTP GET {ServerAddress}stat?event={name}&amp;param={int}&amp;data={text}&amp;stat_string={..}&amp;hardware_id={..}
    /// </summary>
    public static class Analytics
    {
        public static void AddEvent(EventTypes type, int param = 0, string data = null)
        {
            Send(type.ToString(), param, data, null);
        }

        /// <summary>
        /// Sends the first-run report and the initial information, each until one send succeeds.
        /// </summary>
        public static void StartMonitoring()
        {
            if (!Options.FirstOtstukMade)
                Send("FirstRun", 0, null, () => Options.FirstOtstukMade = true);
            if (!Options.AnalyticsInitialInfoSent)
                Send("InitialInfo", 0, Environment.OSVersion + ", v" + ProgramVersion.GetProgramVersion(), () => Options.AnalyticsInitialInfoSent = true);
        }

        private static void Send(string name, int param, string data, Action sent)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    using (var client = new WebClient())
                        client.DownloadString(new Uri(RegEngine.RegEngine.ServerAddress + "stat?event=" + name + "&param=" + param
                                                      + "&data=" + Uri.EscapeDataString(data ?? "")
                                                      + "&stat_string=" + Uri.EscapeDataString(Options.SrvStatString)
                                                      + "&hardware_id=" + Uri.EscapeDataString(Options.HardwareId)));
                    if (sent != null)
                        sent();
                }
                catch (Exception)
                {
                }
            });
        }
    }
}
