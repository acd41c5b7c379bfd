/*
 * Resolves a formatter for each type T by trying the default resolvers and then the private-member
 * object resolver, in that order, and keeping the first non-null answer. The nested generic cache
 * does this once per T, on first use, and every later call reads the stored field.
 */
using System.Linq;

namespace MessagePack.Internal
{
    using MessagePack;
    using MessagePack.Formatters;

    internal sealed class StandardResolverAllowPrivateCore : IFormatterResolver
    {
        public static readonly IFormatterResolver Instance = new StandardResolverAllowPrivateCore();

        private StandardResolverAllowPrivateCore()
        {
        }
        
        /// <summary>
        /// Order sets precedence: a type that a default resolver handles never reaches the object
        /// resolver.
        /// </summary>
        static readonly IFormatterResolver[] resolvers = StandardResolverHelper.DefaultResolvers.Concat(new IFormatterResolver[] {MessagePack.Resolvers.DynamicObjectResolverAllowPrivate.Instance}).ToArray();
    
        public IMessagePackFormatter<T> GetFormatter<T>()
        {
            return FormatterCache<T>.formatter;
        }

        private static class FormatterCache<T>
        {
            public static readonly IMessagePackFormatter<T> formatter;

            static FormatterCache()
            {
                foreach (var item in resolvers)
                {
                    var f = item.GetFormatter<T>();
                    if (f != null)
                    {
                        formatter = f;
                        return;
                    }
                }
            }
        }
    }
}
