/*
 * Console entry point; runs the sub agent, returning only after the agent stops.
 */
using Torritix.Client.Framework.Common.Logging;

namespace Torritix.DCF.UA.Bradbury.API.SubAgent.Starter
{
    class Program
    {
        static void Main(string[] args)
        {
            BradburyAPISubAgent.StartSubAgent();
        }
    }


}
