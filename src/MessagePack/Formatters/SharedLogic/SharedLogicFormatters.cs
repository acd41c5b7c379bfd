/*
 * Formatters for CryptoData and the Safe value wrappers. Each one passes through to
 * DynamicFormatter, so the wrapper's [Key] members are written as an array.
 */
namespace MessagePack.Formatters.SharedLogic
{
    public sealed class CryptoDataFormatter : DynamicFormatter<global::SharedLogic.CryptoData>
    {
    }

    public sealed class SafeByteFormatter : DynamicFormatter<global::SharedLogic.SafeByte>
    {
    }

    public sealed class SafeIntFormatter : DynamicFormatter<global::SharedLogic.SafeInt>
    {
    }

    public sealed class SafeFloatFormatter : DynamicFormatter<global::SharedLogic.SafeFloat>
    {
    }

    public sealed class SafeLongFormatter : DynamicFormatter<global::SharedLogic.SafeLong>
    {
    }
}
