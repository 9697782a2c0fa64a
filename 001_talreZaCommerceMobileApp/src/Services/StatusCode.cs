/*
 * Reply states that Json.NET reads and writes as names such as "Success", not as numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace talreZa.Commerce.Mobile.App.Services
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StatusCode
    {
        Success,
        Warning,
        Error,
        Forbidden
    }
}
