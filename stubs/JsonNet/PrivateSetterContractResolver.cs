// Stand-in for JsonNet.PrivateSettersContractResolvers: a Newtonsoft.Json contract resolver that also
// writes properties whose setter is private.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonNet.PrivateSettersContractResolvers
{
    public class PrivateSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (!property.Writable && member is PropertyInfo info)
            {
                property.Writable = info.GetSetMethod(true) != null;
            }
            return property;
        }
    }
}
