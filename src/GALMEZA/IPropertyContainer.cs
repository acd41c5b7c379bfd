/*
 * Checks for a property key and reads its value as type T.
 */
namespace GALMEZA
{
	public interface IPropertyContainer
	{
		bool ContainsProperty(string key);

		T GetProperty<T>(string key);
	}
}
