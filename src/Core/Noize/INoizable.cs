/*
 * Objects exposing one parameterless Listen method for noise handling.
 */
namespace Core.Noize
{
    public interface INoizable
    {
        void Listen();
    }
}
