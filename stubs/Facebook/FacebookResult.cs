// Stand-in for the Facebook SDK's result objects (Facebook.Unity): one class serves as the graph,
// login and app request result. RawResult is JSON text; ResultDictionary (a JSON object) or
// ResultList (a JSON array) is that text parsed into the shapes the game casts to:
// Dictionary<string, object>, List<object>, string, long (whole numbers), double, bool, null.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    internal sealed class FacebookResult : IGraphResult, ILoginResult, IAppRequestResult
    {
        public FacebookResult(string rawResult, string error = null, bool cancelled = false)
        {
            RawResult = rawResult;
            Error = error;
            Cancelled = cancelled;
            using (JsonDocument doc = JsonDocument.Parse(rawResult))
            {
                object parsed = ToPlain(doc.RootElement);
                ResultDictionary = parsed as Dictionary<string, object>;
                ResultList = parsed as List<object>;
            }
        }

        /// <summary>A failed call: Error holds the message, the JSON is {"error":{"message":...}}.</summary>
        public static FacebookResult Failed(string message)
        {
            string raw = "{\"error\":{\"message\":" + JsonSerializer.Serialize(message) + "}}";
            return new FacebookResult(raw, message);
        }

        public string Error { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }

        public string RawResult { get; private set; }

        public bool Cancelled { get; private set; }

        public IList<object> ResultList { get; private set; }

        public Texture2D Texture
        {
            get { return null; }
        }

        public AccessToken AccessToken { get; set; }

        public string RequestID { get; set; }

        public IEnumerable<string> To { get; set; }

        private static object ToPlain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        dict[p.Name] = ToPlain(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (e.TryGetInt64(out whole))
                    {
                        return whole;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
