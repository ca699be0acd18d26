// The notes cloud and the handwriting recognition stand-in of stubs/Server.
// Cloud requests are JSON bodies whose pairs the client signs: HMAC-SHA1, keyed by "<secret>&", of
// "POST&<url>&<sorted k=v pairs>" (both URL-encoded), sent in the "token" header. The user and
// secret come from data.json's "cloud.users"; notes, blocks and trails stay in memory. Recognition
// (the cloud's recognition calls and the text/math websocket) answers with the number of strokes
// received: the only honest result here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Server
{
    public class Cloud
    {
        /// <summary>A block of a note: its strokes, each a list of points {x, y, pressure} (001 sends a width as the third).</summary>
        public class Block
        {
            public List<List<double[]>> strokes = new List<List<double[]>>();
        }

        /// <summary>Block keys by note key, and blocks by block key; tests read them.</summary>
        public static readonly Dictionary<string, List<string>> Notes = new Dictionary<string, List<string>>();
        public static readonly Dictionary<string, Block> Blocks = new Dictionary<string, Block>();

        private static readonly string[] Routes = { "/accesses/get", "/notes/create", "/trails/create_items",
            "/original/create_note", "/original/append_note_trails", "/blocks/create", "/blocks/create_and_target",
            "/trails/create_item", "/notes/item_recog", "/blocks/item_outcome", "/blocks/recog" };

        private readonly JObject data;

        public Cloud(JObject data, HttpServer server)
        {
            this.data = data;
            server.AddWebSocketService<Recognition>("/api/v3.0/recognition/ws/text", () => new Recognition(this, "textResult"));
            server.AddWebSocketService<Recognition>("/api/v3.0/recognition/ws/math", () => new Recognition(this, "mathResult"));
        }

        /// <summary>The reply (a string or bytes) to a request of this area, or null when the path is not one of its own.</summary>
        public object Answer(string path, string body, HttpRequestEventArgs e)
        {
            if (!Routes.Contains(path))
                return null;
            JObject req = JsonConvert.DeserializeObject<JObject>(body, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            JObject user = Users().FirstOrDefault(u => (string)u["user_key"] == (string)(req["user_key"] ?? req["user_id"]));
            if (user == null || e.Request.Headers["token"] != Sign(e.Request.Url.GetLeftPart(UriPartial.Path), req, (string)user["secret"]))
                return Fail(e, 401, "signature does not match");
            lock (Blocks)
            {
                Block block;
                switch (path)
                {
                    case "/accesses/get":
                        return Reply(new JObject { ["user_id"] = user["user_id"], ["recog_key"] = user["recog_key"] });
                    case "/notes/create":
                    case "/original/create_note":
                        string note_key = (string)req["note_key"] ?? Guid.NewGuid().ToString();
                        Notes[note_key] = new List<string>();
                        string first = AddBlock(note_key, (string)req["block_key"]);
                        return Reply(new JObject { ["note_key"] = note_key, ["title"] = req["title"], ["blocks"] = new JArray(new JObject { ["block_key"] = first }) });
                    case "/blocks/create":
                    case "/blocks/create_and_target":
                        if (!Notes.ContainsKey((string)req["note_key"] ?? ""))
                            return Fail(e, 404, "no such note");
                        return Reply(new JObject { ["block_key"] = AddBlock((string)req["note_key"], (string)req["block_key"]) });
                    case "/trails/create_items":
                        foreach (JObject item in JArray.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)req["trails"]))))
                        {
                            if (!Blocks.TryGetValue((string)item["block"], out block))
                                return Fail(e, 404, "no such block");
                            block.strokes.Add(FloatRecords(Convert.FromBase64String((string)item["data"])));
                        }
                        return Reply(null);
                    case "/original/append_note_trails":
                        if (!Notes.ContainsKey((string)req["note_key"] ?? ""))
                            return Fail(e, 404, "no such note");
                        Blocks[Notes[(string)req["note_key"]][0]].strokes.AddRange(PenRecords((string)req["trails"]));
                        return Reply(null);
                    case "/trails/create_item":
                        if (!Blocks.TryGetValue((string)req["block_key"] ?? "", out block))
                            return Fail(e, 404, "no such block");
                        block.strokes.AddRange(PenRecords((string)req["data"]));
                        return Reply(null);
                    default: // recognition of a note or of one block
                        List<string> keys = path == "/notes/item_recog" ? (Notes.ContainsKey((string)req["note_key"] ?? "") ? Notes[(string)req["note_key"]] : null)
                            : (Blocks.ContainsKey((string)req["block_key"] ?? "") ? new List<string> { (string)req["block_key"] } : null);
                        if (keys == null)
                            return Fail(e, 404, "nothing to recognise");
                        List<List<double[]>> strokes = keys.SelectMany(k => Blocks[k].strokes).ToList();
                        return Reply(new JObject { ["strokes"] = strokes.Count, ["points"] = strokes.Sum(s => s.Count), ["text"] = strokes.Count.ToString() });
                }
            }
        }

        private IEnumerable<JObject> Users()
        {
            return data["cloud"]["users"].Children<JObject>();
        }

        /// <summary>True when key is the recognition key of a user.</summary>
        public bool IsRecogKey(string key)
        {
            return !string.IsNullOrEmpty(key) && Users().Any(u => (string)u["recog_key"] == key);
        }

        private string AddBlock(string note_key, string block_key)
        {
            block_key = string.IsNullOrEmpty(block_key) ? Guid.NewGuid().ToString() : block_key;
            Blocks[block_key] = new Block();
            Notes[note_key].Add(block_key);
            return block_key;
        }

        /// <summary>The client's signature of this request, rebuilt from every pair of its body.</summary>
        private static string Sign(string url, JObject req, string secret)
        {
            string pairs = string.Join("&", req.Properties()
                .Select(p => p.Name + "=" + (p.Value.Type == JTokenType.Null ? "" : p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None)))
                .OrderBy(p => p).ToArray());
            string baseStr = "POST&" + Encode(url) + "&" + Encode(pairs);
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret + "&")))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(baseStr)));
        }

        /// <summary>URL-encodes each character that needs it, with upper-case escapes.</summary>
        private static string Encode(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
                sb.Append(HttpUtility.UrlEncode(c.ToString()).Length > 1 ? HttpUtility.UrlEncode(c.ToString(), Encoding.UTF8).ToUpper() : c.ToString());
            return sb.ToString();
        }

        /// <summary>One stroke of 20-byte records: float x, y, width, speed and uint time.</summary>
        private static List<double[]> FloatRecords(byte[] bytes)
        {
            List<double[]> stroke = new List<double[]>();
            for (int i = 0; i + 20 <= bytes.Length; i += 20)
                stroke.Add(new double[] { BitConverter.ToSingle(bytes, i), BitConverter.ToSingle(bytes, i + 4), BitConverter.ToSingle(bytes, i + 8) });
            return stroke;
        }

        /// <summary>Strokes of URL-safe base64 8-byte records: 02, status, x, y, pressure (ushort each);
        /// status 0x11 is a pen-down point, any other ends the stroke.</summary>
        private static List<List<double[]>> PenRecords(string base64)
        {
            byte[] b = Convert.FromBase64String((base64 ?? "").Replace('-', '+').Replace('_', '/'));
            List<List<double[]>> strokes = new List<List<double[]>>();
            List<double[]> stroke = null;
            for (int i = 0; i + 8 <= b.Length; i += 8)
            {
                if (b[i + 1] != 0x11)
                {
                    stroke = null;
                    continue;
                }
                if (stroke == null)
                    strokes.Add(stroke = new List<double[]>());
                stroke.Add(new double[] { BitConverter.ToUInt16(b, i + 2), BitConverter.ToUInt16(b, i + 4), BitConverter.ToUInt16(b, i + 6) });
            }
            return strokes;
        }

        private static string Reply(JObject payload)
        {
            return new JObject { ["code"] = 0, ["msg"] = "success", ["data"] = payload }.ToString(Formatting.None);
        }

        private static string Fail(HttpRequestEventArgs e, int code, string msg)
        {
            e.Response.StatusCode = code;
            return new JObject { ["code"] = code, ["msg"] = msg }.ToString(Formatting.None);
        }
    }

    /// <summary>
    /// The recognition websocket (one per connection): "applicationKey" must carry a user's recog_key,
    /// then "start"/"continue" add strokes to an instance and get back its stroke count; "reset" drops the instances.
    /// </summary>
    public class Recognition : WebSocketBehavior
    {
        private readonly Cloud cloud;
        private readonly string resultType;
        private readonly Dictionary<string, int> instances = new Dictionary<string, int>();
        private bool initialised;

        public Recognition(Cloud cloud, string resultType)
        {
            this.cloud = cloud;
            this.resultType = resultType;
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            JObject msg = JObject.Parse(e.Data);
            string type = (string)msg["type"];
            if (type == "applicationKey")
            {
                initialised = cloud.IsRecogKey((string)msg["applicationKey"]);
                Send(new JObject { ["type"] = "init", ["result"] = initialised ? "success" : "failed" }.ToString(Formatting.None));
            }
            else if (!initialised)
                Send(new JObject { ["type"] = "error", ["msg"] = "not initialised" }.ToString(Formatting.None));
            else if (type == "reset")
            {
                instances.Clear();
                Send(new JObject { ["type"] = "reset", ["result"] = "success" }.ToString(Formatting.None));
            }
            else if (type == "start" || type == "continue")
            {
                string id = (string)msg["instanceId"] ?? Guid.NewGuid().ToString();
                IEnumerable<JToken> components = msg["components"] is JArray ? msg["components"] : msg["inputUnits"].SelectMany(u => u["components"]);
                int count;
                instances.TryGetValue(id, out count);
                instances[id] = count += components.Count(c => c["x"] is JArray && c["x"].Any());
                JObject result = resultType == "mathResult"
                    ? new JObject { ["results"] = new JArray(new JObject { ["type"] = "LATEX", ["value"] = count.ToString() }) }
                    : new JObject { ["textSegmentResult"] = new JObject { ["selectedCandidateIdx"] = 0, ["candidates"] = new JArray(new JObject { ["label"] = count.ToString() }) } };
                Send(new JObject { ["type"] = resultType, ["instanceId"] = id, ["result"] = result }.ToString(Formatting.None));
            }
        }
    }
}
