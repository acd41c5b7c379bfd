/*
 * Picks one unit at random, with odds proportional to its weight. Dice draws a value from
 * GetRandomValue, scaled by the total weight. It then walks the units in insertion order, adding
 * up weights until the running sum passes the draw. Subclasses can override GetRandomValue to
 * control the draw.
 */
using System;
using System.Collections.Generic;

namespace GALMEZA
{
	public abstract class AbstractDiceTable<TUnit> : IDiceTable<TUnit> where TUnit : IDiceUnit
	{
		private static Random _random = new Random();
		private List<TUnit> _units = new List<TUnit>();

		public IEnumerable<TUnit> Units => _units;

		public TUnit Dice()
		{
			var result = default(TUnit);
			var random = GetRandomValue(GetTotalWeight());
			var currentSum = 0f;
			foreach (var unit in Units)
			{
				currentSum += unit.Weight;
				if (random < currentSum)
				{
					return unit;
				}
			}
			// Reached when no unit matches. For example, with an empty table the total weight is
			// 0, the loop never runs and default(TUnit) is returned.
			return result;
		}
		
		protected virtual float GetRandomValue(float totalWeight)
		{
			return _random.NextFloat(0, totalWeight);
		}
		private float GetTotalWeight()
		{
			var result = 0f;
			foreach (var unit in Units)
			{
				result += unit.Weight;
			}

			return result;
		}

		public void AddUnit(TUnit unit)
		{
			if (!_units.Contains(unit))
			{
				_units.Add(unit);
			}
		}
		
		public void RemoveUnit(TUnit unit)
		{
			_units.Remove(unit);
		}
	}
}
