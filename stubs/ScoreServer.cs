// Stand-in for the game's score server: it listens on 127.0.0.1 and answers the GET that
// NetworkManager builds (score, name, fbID, ver, accessToken) with "max_ratio_name", computed from
// the scores reported to it: the highest score so far, the fraction of reported scores that this
// score reaches or beats, and the holder of the highest score.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public sealed class ScoreServer : IDisposable
{
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    readonly List<(int score, string name)> scores = new List<(int, string)>();

    /// <summary>Starts listening on a free port of this machine.</summary>
    public ScoreServer()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public void Dispose() { listener.Stop(); }

    async Task Serve()
    {
        while (true)
        {
            TcpClient client;
            try { client = await listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            using (client)
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                string requestLine = await reader.ReadLineAsync() ?? string.Empty;
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { }
                string status = "200 OK", body;
                try { body = Report(requestLine.Split(' ')[1]); }
                catch (Exception) { status = "400 Bad Request"; body = "bad request"; }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/plain\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                await stream.WriteAsync(head);
                await stream.WriteAsync(bytes);
            }
        }
    }

    string Report(string target)
    {
        var query = HttpUtility.ParseQueryString(target.Substring(target.IndexOf('?') + 1));
        int score = int.Parse(query["score"], CultureInfo.InvariantCulture);
        lock (scores)
        {
            scores.Add((score, query["name"] ?? string.Empty));
            int max = scores.Max(s => s.score);
            var best = scores.First(s => s.score == max);
            double ratio = scores.Count(s => s.score <= score) / (double)scores.Count;
            return best.score + "_" + ratio.ToString(CultureInfo.InvariantCulture) + "_" + best.name;
        }
    }
}
