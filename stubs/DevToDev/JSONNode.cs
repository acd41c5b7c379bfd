// Plain stand-in for the DevToDev SDK's JSON node (DevToDev.Core.Utils.JSONNode): a small read-only
// node over Newtonsoft's JToken. A missing key gives null; a node holding JSON null equals null.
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

        private static bool IsNull(JSONNode node)
        {
            return ReferenceEquals(node, null) || node._token == null || node._token.Type == JTokenType.Null;
        }

        public static implicit operator string(JSONNode node)
        {
            return IsNull(node) ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, JSONNode b)
        {
            return ReferenceEquals(a, b) || IsNull(a) && IsNull(b);
        }

        public static bool operator !=(JSONNode a, JSONNode b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return (obj == null || obj is JSONNode) && this == (JSONNode)obj;
        }

        public override int GetHashCode()
        {
            return _token == null ? 0 : _token.GetHashCode();
        }

        public override string ToString()
        {
            return _token == null ? "null" : _token.ToString();
        }
    }
}
