using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Logging;
using Torritix.Common.Utils.Processes.Local;
using Torritix.UnifiedAgent.Common;

namespace Torritix.DCF.UA.Bradbury.API.SubAgent
{
    public class BradburyAPISubAgent
    {
        private const int AgentTaskDelay = 60000;
        private const string ProductName = "Bradbury API Sub Agent";
        private const string ServiceName = "BradburyAPISubAgentService";
        private static readonly Guid UniqueAgentGuid = new Guid("{60389B31-53DB-420D-B5DD-976DA5A31D12}");
        private static readonly Guid UserProcessMutexGuid = new Guid("{4A6CF091-00CD-4855-9E22-5D95DB5BA80C}");
        /// <summary>
        /// Static so StoptSubAgent can reach the instance that StartSubAgent is blocking on. The
        /// using statement disposes it when RunAndBlock returns but leaves the field set, which is
        /// why StoptSubAgent also checks IsThreadAlive.
        /// </summary>
        private static Agent agent = null;
        private static CancellationTokenSource agentToken = null;
        private static Task agentTask = null;

        /// <summary>
        /// Starts the API Sub Agent for Bradbury and blocks until the agent stops.
        /// </summary>
        public static void StartSubAgent()
        {
            //Retrieves the executing assembly
            var assembly = Assembly.GetExecutingAssembly();

            //Certificate thumbprints used to validate the certificates when plugins are being loaded
            var managementCerts = new byte[][]
            {
                new byte[] {0x82, 0xEE, 0xc7, 0x92, 0x29, 0xaf, 0x6d, 0x23, 0xe8, 0xa8, 0xf0, 0x45, 0x07, 0xe1, 0xe9,
                    0x28, 0xe5, 0xd6, 0x81, 0x5E},
                new byte[] {0x26, 0x8, 0x26, 0xc5, 0xab, 0xd4, 0x20, 0xef, 0xc3, 0x7b, 0xe1, 0x9, 0xff, 0xe3, 0x69,
                    0x45, 0x67, 0x6, 0xc, 0x54},
                new byte[] {0xF9, 0xE6, 0x84, 0x79, 0x54, 0xB7, 0x29, 0xc, 0x30, 0xB1, 0x61, 0xA1, 0xB1, 0xDE, 0x14,
                    0x67, 0xC3, 0x24, 0x63, 0x38},
                new byte[] {0x36, 0xD5, 0x8, 0xD9, 0xEA, 0xb, 0xa9, 0x20, 0xF1, 0x2f, 0xC3, 0x4D, 0x8b, 0x42, 0x21,
                    0x82, 0xCC, 0x15, 0xEE, 0x49}
            };

            //Setup configuration needed for the agent to retrieve the plugins and manager certificates
            var config = new UnifiedAgentConfig(UniqueAgentGuid, UserProcessMutexGuid);

            config.ProductName = ProductName;
            // Reads the file version from the assembly's path on disk, so this needs a file-backed
            // assembly; an empty Location makes GetVersionInfo throw.
            config.ProductVersion = FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
            config.ServiceName = ServiceName;
            // Only assemblies whose file names match this pattern are picked up as plugins.
            config.PluginWildcards = new string[] { "Torritix.DCF.UA.Bradbury.*.dll" };
            config.ValidCertificateHashes = managementCerts;
            config.UserProcessMutexGuid = UserProcessMutexGuid;
            // Lets the agent start from a process that is not elevated.
            config.AllowUnelevatedExecution = true;
            config.PluginsToPublish = new List<Guid>
            {
                new Guid("{CCF985CD-2AAA-4048-94D9-BA515206DD0F}")
            };
            //Set the logprefix so we can get the agent logs in the same file as the subagent logs
            config.LogPrefixName = ServiceName;

            //Create the agent then run it
            using (agent = new Agent(config))
            {
                //Runs the agent and blocks until it stops
                agent.RunAndBlock();
            }
        }

        /// <summary>
        /// Used to stop the sub agent
        /// </summary>
        public static bool StoptSubAgent()
        {
            //Validate the agent is running then stop it
            if (agent != null && agent.IsThreadAlive)
            {
                //Stop the agent
                agent.StopAgent();
                return true;
            }

            // Reached when StartSubAgent has not yet created the agent or the agent's thread has
            // already ended.
            return false;
        }
    }
}
