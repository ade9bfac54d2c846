using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serialization;

namespace Selnotor.WebBackend.Utils
{
    /// <summary>
    /// Reads and writes request and response bodies with Json.NET, so the JsonConvert default
    /// settings the app sets up (converters, ISO dates) apply to every message.
    /// </summary>
    internal sealed class JsonNetSerializer : IRestSerializer
    {
        public string[] SupportedContentTypes { get; } =
        {
            "application/json", "text/json", "text/x-json", "text/javascript", "*+json"
        };

        public DataFormat DataFormat => DataFormat.Json;

        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj) => JsonConvert.SerializeObject(obj);

        public string Serialize(Parameter parameter) => Serialize(parameter.Value);

        public T Deserialize<T>(IRestResponse response) => JsonConvert.DeserializeObject<T>(response.Content);
    }
}
