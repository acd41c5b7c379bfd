/*
 * Tells whether a single value passes validation, returning true when it does.
 */
namespace ExportLib.Validators
{
    public interface IValidatior
    {
        bool IsValid(object value);
    }
}
