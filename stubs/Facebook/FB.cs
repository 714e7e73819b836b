// Stand-in for the Facebook SDK's FB class (Facebook.Unity). Sign-in is not rebuilt; every
// callback runs at once, inside the call.
//
// - Init: marks the SDK initialized (logged out) and calls onInitComplete. onHideUnity is never called.
// - LogInWithReadPermissions: with env FB_USER_ID set, logs in as that user (AccessToken.CurrentAccessToken
//   with UserId; result {"user_id":...}); with FB_USER_ID unset the login is cancelled (Cancelled true,
//   not logged in). LogOut clears the token. ActivateApp does nothing.
// - API and AppRequest need a logged-in user, else they answer an error result.
//
// The Graph is the JSON file named by env FB_GRAPH (a JSON object, read on every call; a missing file
// reads as empty and is made on the first write; with FB_GRAPH unset, an object kept in memory). A query maps to the key made of its path before '?', without a leading '/':
// "me/friends?fields=id,name,picture.height(256)" reads key "me/friends". Example:
//   {
//     "me": { "picture": { "data": { "url": "file:///tmp/me.png" } } },
//     "me/friends": { "data": [ { "id": "2", "name": "Bob", "picture": { "data": { "url": "file:///tmp/bob.png" } } } ] },
//     "me/invitable_friends": { "data": [ { "id": "AVm3", "name": "Carol", "picture": { "data": { "url": "" } } } ] },
//     "me/apprequests": { "data": [ { "id": "900_1", "from": { "id": "2", "name": "Bob" }, "data": "1" } ] },
//     "apprequests_sent": { "data": [ { "id": "901_2", "request": "901", "from": { "id": "1", "name": "Ann" },
//                                       "to": { "id": "2" }, "message": "...", "title": "...", "data": "0" } ] }
//   }
// GET answers, in this order:
//   "me"          -> the file's "me" object (if any) with id and name from FB_USER_ID / FB_USER_NAME,
//                    and picture {"data":{"url":""}} when the file gives none;
//   a file key    -> that key's value;
//   a request id  -> the entry with that "id" in "me/apprequests" or "apprequests_sent";
//   other "me/.." -> {"data":[]} (an empty list);
//   anything else -> an error result.
// DELETE of a request id removes that entry from "me/apprequests" or "apprequests_sent", writes the
// file back and answers {"success":true}; an unknown id is an error. POST is an error.
// AppRequest adds one entry per recipient to "apprequests_sent" (id "<request>_<recipient>", as the
// game stores and later looks up; <request> is one more than the largest request number in the
// file or used before in this process), writes the file back and answers {"request":"<request>","to":"a,b"}
// with RequestID and To. With no recipients (there is no friend picker) the request is cancelled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string ReceivedKey = "me/apprequests";
        private const string SentKey = "apprequests_sent";

        private static JsonObject memoryGraph = new JsonObject();
        private static long lastRequestId;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = UserId;
            FacebookResult result;
            if (string.IsNullOrEmpty(userId))
            {
                AccessToken.CurrentAccessToken = null;
                result = new FacebookResult("{\"cancelled\":true}", null, true);
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(userId);
                result = new FacebookResult(new JsonObject { ["user_id"] = userId }.ToJsonString());
                result.AccessToken = AccessToken.CurrentAccessToken;
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            FacebookResult result = IsLoggedIn ? Answer(query, method) : FacebookResult.Failed("Not logged in.");
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            FacebookResult result;
            List<string> recipients = to == null ? new List<string>() : to.Where(id => !string.IsNullOrEmpty(id)).ToList();
            if (!IsLoggedIn)
            {
                result = FacebookResult.Failed("Not logged in.");
            }
            else if (recipients.Count == 0)
            {
                result = new FacebookResult("{\"cancelled\":true}", null, true);
            }
            else
            {
                JsonObject graph = LoadGraph();
                string requestId = NewRequestId(graph);
                JsonArray sent = DataList(graph, SentKey, true);
                foreach (string recipient in recipients)
                {
                    sent.Add(new JsonObject
                    {
                        ["id"] = requestId + "_" + recipient,
                        ["request"] = requestId,
                        ["from"] = new JsonObject { ["id"] = UserId, ["name"] = UserName },
                        ["to"] = new JsonObject { ["id"] = recipient },
                        ["message"] = message,
                        ["title"] = title,
                        ["data"] = data,
                    });
                }
                SaveGraph(graph);
                JsonObject answer = new JsonObject { ["request"] = requestId, ["to"] = string.Join(",", recipients) };
                result = new FacebookResult(answer.ToJsonString());
                result.RequestID = requestId;
                result.To = recipients;
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        private static FacebookResult Answer(string query, HttpMethod method)
        {
            string path = (query ?? string.Empty).Split('?')[0].TrimStart('/');
            JsonObject graph = LoadGraph();
            JsonArray list;
            JsonNode entry = FindRequest(graph, path, out list);

            if (method == HttpMethod.DELETE)
            {
                if (entry == null)
                {
                    return FacebookResult.Failed("Unknown request id: " + path);
                }
                list.Remove(entry);
                SaveGraph(graph);
                return new FacebookResult("{\"success\":true}");
            }
            if (method != HttpMethod.GET)
            {
                return FacebookResult.Failed("The stand-in answers GET and DELETE only.");
            }

            if (path == "me")
            {
                JsonObject me = graph["me"] is JsonObject fileMe ? (JsonObject)fileMe.DeepClone() : new JsonObject();
                me["id"] = UserId;
                me["name"] = UserName;
                if (!me.ContainsKey("picture"))
                {
                    me["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = string.Empty } };
                }
                return new FacebookResult(me.ToJsonString());
            }
            if (graph.ContainsKey(path))
            {
                return new FacebookResult(graph[path] == null ? "null" : graph[path].ToJsonString());
            }
            if (entry != null)
            {
                return new FacebookResult(entry.ToJsonString());
            }
            if (path.StartsWith("me/", StringComparison.Ordinal))
            {
                return new FacebookResult("{\"data\":[]}");
            }
            return FacebookResult.Failed("Unknown object: " + path);
        }

        /// <summary>The entry whose "id" is the given id in the received or sent requests, and its list.</summary>
        private static JsonNode FindRequest(JsonObject graph, string id, out JsonArray list)
        {
            foreach ((JsonArray inList, JsonObject entry, string entryId) in Requests(graph))
            {
                if (entryId == id)
                {
                    list = inList;
                    return entry;
                }
            }
            list = null;
            return null;
        }

        /// <summary>One more than any request number used in the graph or by this process, so runs repeat.</summary>
        private static string NewRequestId(JsonObject graph)
        {
            foreach ((JsonArray list, JsonObject entry, string entryId) in Requests(graph))
            {
                long used;
                if (long.TryParse(entryId.Split('_')[0], out used))
                {
                    lastRequestId = Math.Max(lastRequestId, used);
                }
            }
            lastRequestId++;
            return lastRequestId.ToString();
        }

        /// <summary>Every entry with an "id" in the received and sent requests, with its list.</summary>
        private static IEnumerable<(JsonArray, JsonObject, string)> Requests(JsonObject graph)
        {
            foreach (string key in new[] { ReceivedKey, SentKey })
            {
                JsonArray list = DataList(graph, key, false);
                if (list == null)
                {
                    continue;
                }
                foreach (JsonNode node in list)
                {
                    if (node is JsonObject entry && entry["id"] != null)
                    {
                        yield return (list, entry, entry["id"].ToString());
                    }
                }
            }
        }

        /// <summary>The "data" array under graph[key]; made when create is set, else null if absent.</summary>
        private static JsonArray DataList(JsonObject graph, string key, bool create)
        {
            JsonObject holder = graph[key] as JsonObject;
            if (holder == null)
            {
                if (!create)
                {
                    return null;
                }
                holder = new JsonObject();
                graph[key] = holder;
            }
            JsonArray data = holder["data"] as JsonArray;
            if (data == null && create)
            {
                data = new JsonArray();
                holder["data"] = data;
            }
            return data;
        }

        private static string UserId
        {
            get { return Environment.GetEnvironmentVariable("FB_USER_ID"); }
        }

        private static string UserName
        {
            get { return Environment.GetEnvironmentVariable("FB_USER_NAME") ?? string.Empty; }
        }

        private static string GraphPath
        {
            get { return Environment.GetEnvironmentVariable("FB_GRAPH"); }
        }

        private static JsonObject LoadGraph()
        {
            string path = GraphPath;
            if (string.IsNullOrEmpty(path))
            {
                return memoryGraph;
            }
            if (!File.Exists(path))
            {
                return new JsonObject();
            }
            return JsonNode.Parse(File.ReadAllText(path)).AsObject();
        }

        private static void SaveGraph(JsonObject graph)
        {
            string path = GraphPath;
            if (!string.IsNullOrEmpty(path))
            {
                File.WriteAllText(path, graph.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            }
        }
    }
}
