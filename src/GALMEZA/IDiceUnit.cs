/*
 * Something with a float Weight, for use as a dice unit.
 */
namespace GALMEZA
{
	public interface IDiceUnit
	{
		float Weight { get; }
	}
}
