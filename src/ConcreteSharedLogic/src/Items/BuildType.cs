/*
 * Kinds of building pieces, numbered zero to six in declared order.
 */
namespace ConcreteSharedLogic.src.Items
{
	public enum BuildType
	{
		Found,
		Wall,
		Window,
		Door,
		Column,
		Stair,
		HalfWall
	}
}
