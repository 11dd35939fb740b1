using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ReadyNasMonitor.Logic;
using ReadyNasMonitor.Logic.Enumerations;
using ReadyNasMonitor.Model;
using Xunit;

namespace ReadyNasMonitor.Tests
{
    /// <summary>
    /// The requester and Udp against a peer on the loopback address 127.0.0.2 (so the stand-in NAS on
    /// 127.0.0.1 may run beside), at the RAIDar port.
    /// </summary>
    public class RequesterTests : IDisposable
    {
        private static readonly byte[] statusQuery = { 0, 0, 5, 211, 0, 0, 0, 1, 0, 0, 0, 0, 128, 201, 108, 5, 255, 255, 255, 255, 0, 0, 0, 28, 0, 0, 0, 0 };
        private static readonly byte[] locateQuery = { 0, 0, 6, 179, 0, 0, 0, 1, 0, 0, 0, 4, 246, 164, 1, 251, 255, 255, 255, 255, 0, 0, 0, 28, 0, 0, 0, 0 };

        private readonly UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 22081));
        private readonly Requester requester = new Requester { Ip = "127.0.0.2", RequestInterval = 100, TimeOutInterval = 300 };
        private readonly BlockingCollection<RequesterEventArgs> processed = new BlockingCollection<RequesterEventArgs>();
        private int queries;

        public RequesterTests()
        {
            requester.RequestProcessed += (s, e) => processed.Add(e);
        }

        public void Dispose()
        {
            requester.Stop();
            peer.Close();
        }

        /// <summary>
        /// Counts the status queries and answers them when an answer is given.
        /// </summary>
        private void serve(string answer)
        {
            // A thread of its own: under Mono the thread pool may start a task too late for the timings below.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        IPEndPoint remote = null;
                        byte[] query = peer.Receive(ref remote);
                        Assert.Equal(statusQuery, query);
                        Interlocked.Increment(ref queries);
                        if (answer != null)
                        {
                            byte[] bytes = Encoding.UTF8.GetBytes(answer);
                            peer.Send(bytes, bytes.Length, remote);
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        private RequesterEventArgs next()
        {
            RequesterEventArgs e;
            Assert.True(processed.TryTake(out e, 3000), "no request processed");
            return e;
        }

        [Fact]
        public void AStartedRequesterAsksEveryIntervalAndStaysIdleUntilStopped()
        {
            string answer = NasAnswer.Build("fan!!1!!status=ok::descr=1744RPM::type=SYS");
            serve(answer);
            Assert.Equal(RequesterState.Stopped, requester.State);

            var watch = Stopwatch.StartNew();
            requester.Start();
            for (int i = 0; i < 3; i++)
            {
                RequesterEventArgs e = next();
                Assert.Equal(RequesterState.Success, e.State);
                Assert.Equal(answer, e.Result);
            }

            Assert.True(watch.ElapsedMilliseconds >= 200, "asked faster than the interval");
            Assert.Equal(RequesterState.Idle, requester.State);
            Assert.True(requester.Cycles >= 3);

            requester.Stop();
            Assert.Equal(RequesterState.Stopped, requester.State);
            Thread.Sleep(150);
            int asked = queries;
            int cycles = requester.Cycles;
            Thread.Sleep(400);
            Assert.Equal(asked, queries);
            Assert.Equal(cycles, requester.Cycles);
        }

        [Fact]
        public void APeerThatDoesNotAnswerGivesOneTimeOutAndTheRequesterStopsAskingUntilStarted()
        {
            serve(null);

            var watch = Stopwatch.StartNew();
            requester.Start();
            RequesterEventArgs first = next();
            long firstAfter = watch.ElapsedMilliseconds;

            Assert.Equal(RequesterState.TimeOut, first.State);
            Assert.Null(first.Result);
            Assert.InRange(firstAfter, 250, 2000);
            Thread.Sleep(500);
            Assert.Equal(RequesterState.TimeOut, requester.State);
            Assert.Equal(1, queries);
            Assert.Equal(0, processed.Count);

            requester.Start();
            Assert.Equal(RequesterState.TimeOut, next().State);
            Assert.Equal(2, queries);
        }

        [Fact]
        public void AMonitorGivenAMalformedAddressKeepsTheOneItHad()
        {
            var monitor = new NasMonitor("127.0.0.2");

            monitor.Ip = "127.0.0.";

            Assert.Equal("127.0.0.2", monitor.Ip);
            Assert.Equal("127.0.0.2", monitor.Requester.Ip);
        }

        [Fact]
        public void LocateNasSendsTheLocateQuery()
        {
            peer.Client.ReceiveTimeout = 3000;

            Udp.LocateNas("127.0.0.2");

            IPEndPoint remote = null;
            Assert.Equal(locateQuery, peer.Receive(ref remote));
        }
    }
}
