/*
 * Exposes the type table in GeneratedResolverGetFormatterHelper as a resolver. For each T, the
 * nested cache's static constructor asks the helper once, casts the returned object to the
 * formatter interface for T and keeps it. A type the helper doesn't list leaves the field null, so
 * GetFormatter returns null for it.
 */
using MessagePack;

#pragma warning disable 219
#pragma warning disable 618
#pragma warning disable 612
#pragma warning disable 414
#pragma warning disable 168
#pragma warning disable CS1591

namespace MessagePack.Resolvers
{
    public class GeneratedResolver : global::MessagePack.IFormatterResolver
    {
        public static readonly global::MessagePack.IFormatterResolver Instance = new GeneratedResolver();

        GeneratedResolver()
        {
        }


        public global::MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.formatter;
        }

        static class FormatterCache<T>
        {
            public static readonly global::MessagePack.Formatters.IMessagePackFormatter<T> formatter;

            static FormatterCache()
            {
                var f = GeneratedResolverGetFormatterHelper.GetFormatter(typeof(T));
                if (f != null)
                {
                    // A helper entry whose formatter doesn't fit its key type would throw here,
                    // inside the type initializer, and every later use of that T would fail.
                    formatter = (global::MessagePack.Formatters.IMessagePackFormatter<T>)f;
                }
            }
        }
    }
}

#pragma warning restore 168
#pragma warning restore 414
#pragma warning restore 612
#pragma warning restore 618
#pragma warning restore 219
#pragma warning restore 8981
