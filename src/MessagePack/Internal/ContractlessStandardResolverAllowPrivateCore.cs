/*
 * Resolves a formatter for each type T by asking a fixed chain of resolvers in order and keeping
 * the first non-null answer. The chain is the default resolvers, then the private-member object
 * resolver, then the contractless private-member resolver. Each T is resolved once, in the nested
 * generic cache's static constructor, and reused after that.
 */
using System.Linq;

namespace MessagePack.Internal
{
    using MessagePack;
    using MessagePack.Formatters;

    internal sealed class ContractlessStandardResolverAllowPrivateCore : IFormatterResolver
    {
        public static readonly IFormatterResolver Instance = new ContractlessStandardResolverAllowPrivateCore();

        private ContractlessStandardResolverAllowPrivateCore()
        {
        }

        static readonly IFormatterResolver[] resolvers = StandardResolverHelper.DefaultResolvers.Concat(new IFormatterResolver[] {MessagePack.Resolvers.DynamicObjectResolverAllowPrivate.Instance, MessagePack.Resolvers.DynamicContractlessObjectResolverAllowPrivate.Instance}).ToArray();
    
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
                    // When no resolver in the chain answers, formatter stays null and GetFormatter
                    // returns null for T.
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
