// Stand-in for the social network's SDK, a sign-in service that can't be had here. It answers the
// Graph paths the game asks for from an in-memory store that the host seeds (the player, the app,
// other users' score records) and keeps what is posted. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Facebook;
using UnityEngine;

namespace Facebook
{
    public enum HttpMethod { GET, POST }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null.</summary>
        public static object Deserialize(string json)
        {
            // JsonDocument.Parse throws on null or malformed text, where MiniJSON returns null for
            // a null string.
            using (JsonDocument doc = JsonDocument.Parse(json)) { return Convert(doc.RootElement); }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
    public Texture Texture { get; internal set; }
}

public static class FB
{
    public class ScoreRecord
    {
        public string UserId, UserName;
        public long Score;
    }

    // The network's store, seeded by the host.
    /// <summary>The user that Login signs in; with none, a login is cancelled.</summary>
    public static string PlayerId, PlayerName;
    public static string AppName = string.Empty;
    public static readonly List<ScoreRecord> Scores = new List<ScoreRecord>();
    public static readonly List<(string message, string title, List<object> filters)> Requests = new List<(string, string, List<object>)>();
    public static readonly List<(string message, byte[] image)> Photos = new List<(string, byte[])>();
    static readonly HashSet<string> granted = new HashSet<string>();

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string AppId { get; set; }
    public static string UserId { get; private set; }
    public static string AccessToken { get; private set; }

    /// <summary>Empties the store and ends the session, as a new device would have it.</summary>
    public static void Reset()
    {
        PlayerId = PlayerName = UserId = AccessToken = null;
        IsInitialized = IsLoggedIn = false;
        Scores.Clear();
        Requests.Clear();
        Photos.Clear();
        granted.Clear();
    }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
    {
        IsInitialized = true;
        onInitComplete();
    }

    public static void ActivateApp() { }

    public static void Login(string scope, FacebookDelegate callback)
    {
        if (PlayerId != null)
        {
            IsLoggedIn = true;
            UserId = PlayerId;
            AccessToken = "token-" + PlayerId;
            // Every scope asked for is granted at once; with the real SDK, the user chooses in a
            // dialog what to grant.
            granted.UnionWith(scope.Split(',').Select(p => p.Trim()));
        }
        string text = IsLoggedIn ? JsonSerializer.Serialize(new { user_id = UserId, access_token = AccessToken }) : "{\"cancelled\":true}";
        callback(new FBResult(text));
    }

    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        // The callback is never called, and to, excludeIds, maxRecipients and data are dropped.
        // The SDK hands the dialog's result to the callback.
        Requests.Add((message, title, filters));
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback)
    {
        API(query, method, callback, new Dictionary<string, string>());
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm form)
    {
        callback(Answer(query, method, form.fields, form.files.Values.FirstOrDefault()));
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData)
    {
        callback(Answer(query, method, formData, null));
    }

    static object Record(ScoreRecord r)
    {
        return new { user = new { id = r.UserId, name = r.UserName }, score = r.Score, application = new { name = AppName, id = AppId } };
    }

    static FBResult Answer(string query, HttpMethod method, Dictionary<string, string> fields, byte[] image)
    {
        if (!IsLoggedIn) { return new FBResult(null, "An active access token must be used."); }
        string[] parts = query.TrimStart('/').Split('?');
        string path = parts[0];
        object body = null;
        if (path == "me" && method == HttpMethod.GET)
        {
            body = new { id = UserId, name = PlayerName };
        }
        else if (path == "me/permissions")
        {
            body = new { data = granted.Select(p => new { permission = p, status = "granted" }) };
        }
        else if (path == "me/scores" && method == HttpMethod.GET)
        {
            body = new { data = Scores.Where(r => r.UserId == UserId).Select(Record) };
        }
        else if (path == "me/scores" && fields.ContainsKey("score"))
        {
            Scores.RemoveAll(r => r.UserId == UserId);
            Scores.Add(new ScoreRecord { UserId = UserId, UserName = PlayerName, Score = long.Parse(fields["score"]) });
            body = true;
        }
        else if (path == AppId + "/scores" && method == HttpMethod.GET)
        {
            body = new { data = Scores.OrderByDescending(r => r.Score).Select(Record) };
        }
        else if (path.EndsWith("/picture") && parts.Length > 1)
        {
            Dictionary<string, string> size = parts[1].Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            // The texture has the requested width and height but blank pixels, whereas the real
            // Graph call returns the user's profile picture.
            return new FBResult(string.Empty) { Texture = new Texture2D(int.Parse(size["width"]), int.Parse(size["height"]), TextureFormat.RGB24, false) };
        }
        else if (path == "me/photos" && method == HttpMethod.POST)
        {
            if (!granted.Contains("publish_actions")) { return new FBResult(null, "Requires the publish_actions permission."); }
            Photos.Add((fields.TryGetValue("message", out string message) ? message : null, image));
            body = new { id = "photo-" + Photos.Count };
        }
        else
        {
            return new FBResult(null, "Unknown path: " + query);
        }
        return new FBResult(JsonSerializer.Serialize(body));
    }
}
