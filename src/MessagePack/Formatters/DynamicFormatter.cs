using MessagePack.Resolvers;

namespace MessagePack.Formatters
{
    /// <summary>
    /// Writes T as the array of its [Key] members (an enum as its underlying number), the same bytes a
    /// generated formatter writes, with the formatter MessagePack's dynamic resolvers build once per type.
    /// Members go through the resolver passed in, so nested types still resolve through GeneratedResolver.
    /// </summary>
    public class DynamicFormatter<T> : IMessagePackFormatter<T>
    {
        private static readonly IMessagePackFormatter<T> Formatter = typeof(T).IsEnum
            ? DynamicEnumResolver.Instance.GetFormatter<T>()
            : DynamicObjectResolver.Instance.GetFormatter<T>();

        public int Serialize(ref byte[] bytes, int offset, T value, IFormatterResolver formatterResolver)
        {
            return Formatter.Serialize(ref bytes, offset, value, formatterResolver);
        }

        public T Deserialize(byte[] bytes, int offset, IFormatterResolver formatterResolver, out int readSize)
        {
            return Formatter.Deserialize(bytes, offset, formatterResolver, out readSize);
        }
    }
}
