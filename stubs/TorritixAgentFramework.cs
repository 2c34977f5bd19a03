// Stand-in for the Torritix agent framework, this product's maker's own, which no registry serves.
// The real one is a plug-in host that a management server commands; it is not rebuilt here.
// This one only runs the agent's thread, which prints a started line and waits until StopAgent():
// no plug-in loading, certificate check, mutex or service install.
using System;
using System.Collections.Generic;
using System.Threading;
using Torritix.UnifiedAgent.Common;

namespace Torritix.Client.Framework.Common { }
namespace Torritix.Client.Framework.Common.Logging { }
namespace Torritix.Common.Utils.Processes.Local { }

namespace Torritix.UnifiedAgent.Common
{
    public class UnifiedAgentConfig
    {
        //The stand-in has no use for the agent's guid
        public UnifiedAgentConfig(Guid agentGuid, Guid userProcessMutexGuid)
        {
            UserProcessMutexGuid = userProcessMutexGuid;
        }

        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ServiceName { get; set; }
        public string[] PluginWildcards { get; set; }
        public byte[][] ValidCertificateHashes { get; set; }
        public Guid UserProcessMutexGuid { get; set; }
        public bool AllowUnelevatedExecution { get; set; }
        public List<Guid> PluginsToPublish { get; set; }
        public string LogPrefixName { get; set; }
    }
}

namespace Torritix.Client.Framework.Agent
{
    public class Agent : IDisposable
    {
        private readonly UnifiedAgentConfig config;
        private readonly ManualResetEventSlim stopped = new ManualResetEventSlim();
        private Thread thread;

        public Agent(UnifiedAgentConfig config)
        {
            this.config = config;
        }

        public bool IsThreadAlive => thread != null && thread.IsAlive;

        /// <summary>
        /// Starts the agent's thread and blocks until it ends.
        /// </summary>
        public void RunAndBlock()
        {
            thread = new Thread(() =>
            {
                Console.WriteLine($"{config.LogPrefixName}: {config.ProductName} {config.ProductVersion} started");
                stopped.Wait();
            });
            thread.Start();
            thread.Join();
        }

        public void StopAgent()
        {
            stopped.Set();
        }

        public void Dispose()
        {
            stopped.Dispose();
        }
    }
}
