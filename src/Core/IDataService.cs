/*
 * Supplies data of type T through one parameterless GetData call.
 */
namespace Core
{
	public interface IDataService<T>
	{
		T GetData();
	}
}
