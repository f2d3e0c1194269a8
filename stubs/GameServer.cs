// Stand-in for the game's server, which can't be had: a small HTTP server on 127.0.0.1 answering
// the POSTs that the game sends (nicknames, endless floors, the leaderboard, gift codes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

public class GameServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly HashSet<string> nicks = new HashSet<string>();
    readonly Dictionary<string, int> floors = new Dictionary<string, int>();
    readonly Dictionary<string, string> codes;
    public readonly string url;

    // codes: gift code → its type; a code is used up when it is redeemed.
    public GameServer(Dictionary<string, string> codes)
    {
        this.codes = codes;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        this.url = "http://127.0.0.1:" + port + "/";
        this.listener.Prefixes.Add(this.url);
        this.listener.Start();
        new Thread(this.serve) { IsBackground = true }.Start();
    }

    // The code table of a file: a JSON object of code → type.
    public static Dictionary<string, string> readcodes(string file)
    {
        Dictionary<string, string> codes = new Dictionary<string, string>();
        if (file != null)
        {
            JsonData data = JsonMapper.ToObject(File.ReadAllText(file));
            foreach (string key in data.Keys)
            {
                codes[key] = data[key].ToString();
            }
        }
        return codes;
    }

    void serve()
    {
        while (this.listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = this.listener.GetContext();
            }
            catch (HttpListenerException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            Dictionary<string, string> form = new Dictionary<string, string>();
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=');
                form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
            JsonData answer;
            lock (this)
            {
                answer = this.answer(context.Request.Url.AbsolutePath.TrimStart('/'), form);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJson());
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    JsonData answer(string page, Dictionary<string, string> form)
    {
        JsonData answer = new JsonData();
        answer["result"] = "0";
        string nick;
        form.TryGetValue("nick", out nick);
        switch (page)
        {
            case "savenick.php":
                if (!this.nicks.Add(nick))
                {
                    answer["result"] = "1";
                    break;
                }
                answer["nick"] = nick;
                break;
            case "savefloor.php":
                int floor = int.Parse(form["floor"]);
                int best;
                if (!this.floors.TryGetValue(nick, out best) || floor > best)
                {
                    this.floors[nick] = floor;
                }
                break;
            case "phb.php":
                answer["rank"] = new JsonData();
                answer["rank"].SetJsonType(JsonType.Array);
                foreach (KeyValuePair<string, int> kv in this.floors.OrderByDescending(kv => kv.Value))
                {
                    JsonData row = new JsonData();
                    row["nick"] = kv.Key;
                    row["floor"] = kv.Value;
                    answer["rank"].Add(row);
                }
                break;
            case "jihuoma.php":
                string type;
                if (!this.codes.TryGetValue(form["ma"], out type))
                {
                    answer["result"] = "1";
                    answer["type"] = "";
                    break;
                }
                this.codes.Remove(form["ma"]);
                answer["type"] = type;
                break;
            default:
                answer["result"] = "1";
                break;
        }
        return answer;
    }

    public void Dispose()
    {
        this.listener.Close();
    }
}
