using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace CraftClicker.Tests
{
    [Collection("Game")]
    public class ConnectionTests
    {
        /// <summary>A time server on loopback that answers its first request with body, or holds it unanswered when body is null.</summary>
        static TcpListener Serve(string body)
        {
            // Port 0 lets the system choose a free port, which Url reads back from LocalEndpoint.
            TcpListener server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            // With a null body nothing ever accepts or reads, yet the started listener still takes
            // connections into its backlog, so a client waits until its own timeout.
            if (body != null)
            {
                Task.Run(async () =>
                {
                    using (TcpClient client = await server.AcceptTcpClientAsync())
                    {
                        NetworkStream stream = client.GetStream();
                        // The reply is only written after at least one byte of the request has
                        // arrived, and only the first connection is answered.
                        await stream.ReadAtLeastAsync(new byte[4096], 1);
                        // Content-Length counts characters, which equals bytes here only because
                        // the body is ASCII.
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                        await stream.WriteAsync(reply, 0, reply.Length);
                    }
                });
            }
            return server;
        }

        static string Url(TcpListener server)
        {
            return "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/";
        }

        /// <summary>Frames at the host's pace, so the game's timeouts count real waiting; at most 20 s of frame time.</summary>
        static void RunWhile(Func<bool> pending)
        {
            // RunFrames stops early once pending gives false; each frame's 10 ms sleep lets real
            // time pass for the game's timeouts.
            Engine.RunFrames(600, () => { Thread.Sleep(10); return pending(); });
        }

        static string Fetch(string url, float timeOut)
        {
            ConnectionResult result = new ConnectionResult();
            string outcome = null;
            result.OnSucceeded += content => outcome = "succeeded: " + content;
            result.OnFailed += content => outcome = "failed: " + content;
            GameController.Instance.StartCoroutine(result.GetContent(url, timeOut, 0.1f));
            RunWhile(() => outcome == null);
            return outcome;
        }

        [Fact]
        public void PingThenServerTimeSetTheGameTime()
        {
            // as UIScreenWelcome joins them, on loopback instead of the game's addresses (a longer ping timeout for slow hosts)
            TcpListener server = Serve("{\"d\":5,\"m\":3,\"y\":2024,\"h\":12,\"i\":30,\"s\":15}");
            // SavedTime at 12:00:00 on the same day as the served 12:30:15 makes SecondsInBetween
            // 30 × 60 + 15 = 1815.
            PlayerPrefs.SetString("SavedTime", new DateTime(2024, 3, 5, 12, 0, 0).ToString(CultureInfo.InvariantCulture));
            ConnectionCheck check = new ConnectionCheck();
            ConnectionResult result = new ConnectionResult();
            bool done = false;
            // The request starts only from OnAvailable, so it runs after the ping has succeeded.
            check.OnAvailable += () => GameController.Instance.StartCoroutine(result.GetContent(Url(server), 15, 0.1f));
            result.OnSucceeded += content =>
            {
                // ParseTime reads the reply's d, m, y, h, i and s fields; true is the online case
                // that UserIsOnline reflects below.
                GameController.Instance.SetTime(GameUtility.ParseTime(content), true);
                done = true;
            };
            try
            {
                GameController.Instance.StartCoroutine(check.CheckConnection("127.0.0.1", 10, 0.1f));
                RunWhile(() => !done);
                Assert.True(done);
                Assert.Equal(new DateTime(2024, 3, 5, 12, 30, 15), GameController.Instance.WorldTime);
                Assert.True(GameController.Instance.UserIsOnline);
                Assert.Equal(30 * 60 + 15, GameController.Instance.SecondsInBetween);
            }
            finally
            {
                // Stopping frees the port, and removing SavedTime leaves no earlier save for later
                // tests.
                server.Stop();
                PlayerPrefs.DeleteKey("SavedTime");
            }
        }

        [Fact]
        public void UnansweredPingOrRequestFails()
        {
            ConnectionCheck check = new ConnectionCheck();
            int steps = 0;
            bool available = false, failed = false;
            check.OnCheckStep += step => steps++;
            check.OnAvailable += () => available = true;
            check.OnFailed += () => failed = true;
            // an empty address cannot be pinged, so no reply ever comes
            GameController.Instance.StartCoroutine(check.CheckConnection("", 1, 0.1f));
            RunWhile(() => !failed);
            Assert.True(failed);
            Assert.False(available);
            // The check reports several steps before OnFailed, not a single one.
            Assert.True(steps > 1);

            // a refused connection ends at once; a server that never answers runs into the timeout
            TcpListener silent = Serve(null), closed = Serve(null);
            // The port of closed is read before it stops, so connecting there is refused, while
            // silent stays open but never answers.
            string refused = Url(closed);
            closed.Stop();
            try
            {
                Assert.Equal("failed: <none>", Fetch(refused, 15));
                Assert.Equal("failed: <none>", Fetch(Url(silent), 1));
            }
            finally
            {
                silent.Stop();
            }
            // Day 30 of month 2 does not exist, so ParseTime throws the
            // ArgumentOutOfRangeException that DateTime's constructor gives for such a day.
            Assert.Throws<ArgumentOutOfRangeException>(() => GameUtility.ParseTime("{\"d\":30,\"m\":2,\"y\":2024,\"h\":0,\"i\":0,\"s\":0}"));
        }
    }
}
