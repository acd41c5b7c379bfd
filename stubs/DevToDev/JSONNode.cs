// Plain stand-in for the DevToDev SDK's JSON node (DevToDev.Core.Utils.JSONNode): a small read-only
// node over Newtonsoft's JToken. A missing key gives null; a JSON null reads as a null string.
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace DevToDev.Core.Utils
{
    public class JSONNode
    {
        private readonly JToken _token;

        public JSONNode(JToken token)
        {
            _token = token;
        }

        public JSONNode this[string key]
        {
            get
            {
                var obj = _token as JObject;
                JToken child;
                return obj != null && obj.TryGetValue(key, out child) ? new JSONNode(child) : null;
            }
        }

        public int AsInt
        {
            get
            {
                int value;
                int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
                return value;
            }
        }

        private string Value
        {
            get
            {
                var value = _token as JValue;
                return value == null || value.Value == null ? null : System.Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return ReferenceEquals(node, null) ? null : node.Value;
        }
    }
}
