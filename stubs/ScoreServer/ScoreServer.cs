// Stand-in for the game's online high-score server: answers the v1/v2 score calls of the game's C# scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

/// <summary>
/// Same fields as the game's ScoreDataRowV2; the v1 list uses only name and score.
/// </summary>
public class ScoreRow {
  public string name;
  public int score;
  public int characterClass;
  public int avatar;
  public int didWin;
}

public class ScoreFile {
  public List<ScoreRow> scores = new List<ScoreRow>();
}

public static class ScoreServer {
  const string V1Path = "/cardcrusade/v1/highscores";
  const string V2Path = "/cardcrusade/v2/highscores";

  static string scoresPath;
  static ScoreFile data = new ScoreFile();
  static readonly object dataLock = new object();

  public static int Main(string[] args) {
    int port = 5000;
    if (args.Length > 0 && !int.TryParse(args[0], out port)) {
      Console.Error.WriteLine("usage: ScoreServer.exe [port] [scoresFile]");
      return 2;
    }
    scoresPath = args.Length > 1 ? args[1] : "scores.json";
    if (File.Exists(scoresPath)) {
      data = JsonConvert.DeserializeObject<ScoreFile>(File.ReadAllText(scoresPath)) ?? new ScoreFile();
    }

    var listener = new TcpListener(IPAddress.Loopback, port);
    listener.Start();
    Console.WriteLine("score server listening on 127.0.0.1:" + port + " (" + data.scores.Count + " scores in " + scoresPath + ")");
    while (true) {
      TcpClient client = listener.AcceptTcpClient();
      ThreadPool.QueueUserWorkItem(_ => Serve(client));
    }
  }

  static void Serve(TcpClient client) {
    using (client) {
      try {
        client.ReceiveTimeout = 10000;
        client.SendTimeout = 10000;
        NetworkStream stream = client.GetStream();

        // Read up to the blank line that ends the headers.
        var head = new MemoryStream();
        int b;
        while (!EndsWithBlankLine(head) && (b = stream.ReadByte()) != -1 && head.Length < 65536) {
          head.WriteByte((byte) b);
        }
        string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);
        string[] requestLine = lines[0].Split(' ');
        if (requestLine.Length != 3) {
          Respond(stream, lines[0], 400, new { error = "bad request line" });
          return;
        }
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string line in lines.Skip(1)) {
          int colon = line.IndexOf(':');
          if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
        }

        // .NET/Mono clients wait for "100 Continue" before sending a POST body.
        if (headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase)) {
          byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
          stream.Write(cont, 0, cont.Length);
        }
        int.TryParse(headers.TryGetValue("Content-Length", out string cl) ? cl : "0", out int length);
        byte[] body = new byte[Math.Max(0, Math.Min(length, 1 << 20))];
        for (int read = 0, n; read < body.Length; read += n) {
          if ((n = stream.Read(body, read, body.Length - read)) == 0) break;
        }

        // Proxy form ("GET http://host:5000/path?q HTTP/1.1") and origin form ("GET /path?q") both route on the path.
        string method = requestLine[0], target = requestLine[1];
        if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
          int slash = target.IndexOf('/', target.IndexOf("//") + 2);
          target = slash < 0 ? "/" : target.Substring(slash);
        }
        int q = target.IndexOf('?');
        string path = q < 0 ? target : target.Substring(0, q);
        var query = ParseForm(q < 0 ? "" : target.Substring(q + 1));
        string what = method + " " + requestLine[1];

        if (path == V2Path && method == "POST") {
          var form = ParseForm(Encoding.UTF8.GetString(body));
          var row = new ScoreRow();
          if (!form.TryGetValue("name", out row.name) || row.name == ""
              || !TryInt(form, "score", out row.score) || !TryInt(form, "characterClass", out row.characterClass)
              || !TryInt(form, "avatar", out row.avatar) || !TryInt(form, "didWin", out row.didWin)) {
            Respond(stream, what, 400, new { error = "need name, score, characterClass, avatar, didWin" });
            return;
          }
          lock (dataLock) {
            data.scores.Add(row);
            File.WriteAllText(scoresPath, JsonConvert.SerializeObject(data, Formatting.Indented));
          }
          Respond(stream, what, 200, new { success = true });
        } else if (path == V2Path && method == "GET") {
          if (!TryInt(query, "characterClass", out int characterClass)) {
            Respond(stream, what, 400, new { error = "need characterClass" });
            return;
          }
          ScoreRow[] rows;
          lock (dataLock) {
            rows = data.scores.Where(s => characterClass == -1 || s.characterClass == characterClass)
              .OrderByDescending(s => s.score).ToArray();
          }
          Respond(stream, what, 200, new { scores = rows });
        } else if (path == V1Path && method == "GET") {
          object[] rows;
          lock (dataLock) {
            rows = data.scores.OrderByDescending(s => s.score).Select(s => (object) new { s.name, s.score }).ToArray();
          }
          Respond(stream, what, 200, new { scores = rows });
        } else if (path == V1Path || path == V2Path) {
          Respond(stream, what, 405, new { error = "method not allowed" });
        } else {
          Respond(stream, what, 404, new { error = "not found" });
        }
      } catch (Exception e) {
        Console.WriteLine("request failed: " + e.Message);
      }
    }
  }

  static bool EndsWithBlankLine(MemoryStream s) {
    if (s.Length < 4) return false;
    byte[] buf = s.GetBuffer();
    long n = s.Length;
    return buf[n - 4] == '\r' && buf[n - 3] == '\n' && buf[n - 2] == '\r' && buf[n - 1] == '\n';
  }

  static Dictionary<string, string> ParseForm(string text) {
    var fields = new Dictionary<string, string>();
    foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
      string[] kv = pair.Split(new[] { '=' }, 2);
      fields[Unescape(kv[0])] = kv.Length > 1 ? Unescape(kv[1]) : "";
    }
    return fields;
  }

  static string Unescape(string s) {
    return Uri.UnescapeDataString(s.Replace('+', ' '));
  }

  static bool TryInt(Dictionary<string, string> fields, string key, out int value) {
    value = 0;
    return fields.TryGetValue(key, out string text) && int.TryParse(text, out value);
  }

  static void Respond(NetworkStream stream, string what, int status, object json) {
    byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json));
    string reason = status == 200 ? "OK" : status == 400 ? "Bad Request" : status == 404 ? "Not Found" : "Method Not Allowed";
    string head = "HTTP/1.1 " + status + " " + reason + "\r\nContent-Type: application/json; charset=utf-8\r\n"
      + "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
    byte[] headBytes = Encoding.ASCII.GetBytes(head);
    stream.Write(headBytes, 0, headBytes.Length);
    stream.Write(body, 0, body.Length);
    Console.WriteLine(what + " -> " + status);
  }
}
