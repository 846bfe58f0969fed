// Stand-in for the game's score server (http://highscores.example/, the host ScoreManager posts to):
// getscore.php, addscore.php and addstat.php, answering in the formats ScoreRequests/ScoreManager parse.
// Run: dotnet run --project stubs/ScoreServer -- [port]   (default 8099), then start the game with
// SCORE_SERVER_ADDRESS=http://127.0.0.1:<port>/. The board and the statistics are kept in memory only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;

namespace ScoreServer
{
    public class Server : IDisposable
    {
        class Entry { public string Id, Name, Created; public int Score; }

        readonly HttpListener listener = new HttpListener();
        readonly List<Entry> board = new List<Entry>();
        /// <summary>Every statistics upload received (its data field: 7 numbers per level).</summary>
        public readonly List<string> Stats = new List<string>();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8099;
            using (Start(port))
            {
                Console.WriteLine("score server stand-in on http://127.0.0.1:" + port + "/ (Ctrl+C stops)");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static Server Start(int port)
        {
            Server s = new Server();
            s.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            s.listener.Start();
            new Thread(s.Serve) { IsBackground = true }.Start();
            return s;
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }       // listener closed
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    Console.WriteLine(ctx.Request.Url.AbsolutePath + " " + HttpUtility.UrlDecode(body));
                    string reply = Answer(ctx.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(body));
                    byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
                    ctx.Response.StatusCode = reply == null ? 404 : 200;
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch (Exception e) { Console.WriteLine(e.Message); }     // the client went away; keep serving
            }
        }

        string Answer(string path, NameValueCollection form)
        {
            lock (board)
            {
                switch (path)
                {
                    case "/getscore.php":
                        return Board();
                    case "/addscore.php":
                        int score;
                        if (string.IsNullOrEmpty(form["id"]) || !int.TryParse(form["score"], out score))
                            return "<error>missing id or score</error>";
                        Entry e = board.Find(x => x.Id == form["id"]);
                        if (e == null)
                            board.Add(e = new Entry { Id = form["id"], Score = -1 });
                        e.Name = form["name"] ?? "";
                        if (score > e.Score)
                        {
                            e.Score = score;
                            e.Created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        return Board();
                    case "/addstat.php":
                        // platform ("plarform" in the score requests) is only logged
                        Stats.Add(form["data"] ?? "");
                        return "ok";
                }
                return null;
            }
        }

        /// <summary>
        /// The board best score first; ScoreManager.UpdateTable reads username, score, created and
        /// data of every score element, and ScoreRequests needs a bare &lt;scores&gt; tag.
        /// </summary>
        string Board()
        {
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><scores>");
            foreach (Entry e in board.OrderByDescending(x => x.Score))
                sb.Append("<score username=\"" + SecurityElement.Escape(e.Id) + "\" score=\"" + e.Score + "\" created=\"" + e.Created
                    + "\" data=\"" + SecurityElement.Escape(e.Name) + "\"/>");
            return sb.Append("</scores>").ToString();
        }
    }
}
