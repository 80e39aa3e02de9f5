// Stand-in for the JSON reader the game used (Json.Read), handing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public static class Json
{
    // Objects come back as Dictionary<string, object>, arrays as object[], whole numbers as long, others as double.
    public static object Read(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
            return Value(doc.RootElement);
    }

    static object Value(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JsonProperty p in e.EnumerateObject())
                    dict[p.Name] = Value(p.Value);
                return dict;
            case JsonValueKind.Array:
                return e.EnumerateArray().Select(Value).ToArray();
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                long l;
                if (e.TryGetInt64(out l))
                    return l;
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
