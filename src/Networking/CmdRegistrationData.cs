/*
 * A MessagePack-serialized registration payload with a type byte, a user GUID and a user data
 * string. CreateData always sets the type byte to 1 and returns the serialized bytes.
 */
using MessagePack;
using SharedLogic;

namespace Networking
{
    [MessagePackObject]
    public struct CmdRegistrationData
    {
        [Key(0)]
        public byte UserDataType;
        [Key(1)]
        public string UserGuid;
        [Key(2)]
        public string UserDataString;

        public static byte[] CreateData(string userGuid, string userDataString)
        {
            return Serializer.Serialize(new CmdRegistrationData() { UserDataType = 1, UserGuid = userGuid, UserDataString = userDataString });
        }
    }
}
