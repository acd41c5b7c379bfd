/*
 * A table of units that returns one unit per Dice call.
 */
using System.Collections.Generic;

namespace GALMEZA
{
	public interface IDiceTable<TUnit>
	{
		IEnumerable<TUnit> Units { get; }

		TUnit Dice();

		void AddUnit(TUnit unit);
	}
}
