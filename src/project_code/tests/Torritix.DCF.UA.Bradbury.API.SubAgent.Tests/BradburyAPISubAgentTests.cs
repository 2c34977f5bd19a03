/*
 * Starts the sub-agent on its own thread, polls stop until it succeeds, then expects the start
 * call to return and a later stop to report false.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Torritix.DCF.UA.Bradbury.API.SubAgent.Tests
{
    public class BradburyAPISubAgentTests
    {
        [Fact]
        public void StartRunsTheAgentUntilStopStopsIt()
        {
            // No agent is running yet, so stop is expected to report false.
            Assert.False(BradburyAPISubAgent.StoptSubAgent());

            var starter = new Thread(BradburyAPISubAgent.StartSubAgent);
            starter.Start();
            var clock = Stopwatch.StartNew();
            // A true result both shows the agent started and stops it.
            while (!BradburyAPISubAgent.StoptSubAgent())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "the agent did not start");
                Thread.Sleep(10);
            }

            Assert.True(starter.Join(TimeSpan.FromSeconds(10)), "StartSubAgent did not return");
            Assert.False(BradburyAPISubAgent.StoptSubAgent());
        }
    }
}
