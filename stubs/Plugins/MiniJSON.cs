// Stand-in for the MiniJSON script: JSON text to Hashtable / ArrayList / double / string / bool / null, parsed by Newtonsoft.Json.
using System.Collections;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
    // The value of the JSON text, or null when it is not valid JSON.
    public static object jsonDecode(string json)
    {
        if (json == null) return null;
        try
        {
            // Comments, single-quoted strings and unquoted property names are accepted here;
            // MiniJSON's own parser rejects them and returns null.
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
            {
                JToken token = JToken.ReadFrom(reader);
                while (reader.Read())
                {
                    if (reader.TokenType != JsonToken.Comment) return null;
                }
                return Convert(token);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Convert(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var table = new Hashtable();
                foreach (JProperty p in ((JObject)token).Properties()) table[p.Name] = Convert(p.Value);
                return table;
            case JTokenType.Array:
                var list = new ArrayList();
                foreach (JToken item in (JArray)token) list.Add(Convert(item));
                return list;
            case JTokenType.Integer:
            case JTokenType.Float:
                return System.Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
            case JTokenType.Boolean:
                return (bool)token;
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return token is JValue v ? System.Convert.ToString(v.Value, CultureInfo.InvariantCulture) : token.ToString();
        }
    }
}
