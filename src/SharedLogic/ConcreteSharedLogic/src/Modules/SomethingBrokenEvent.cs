/*
 * Two small event payloads whose values can be set only through their constructors: a string ID,
 * and a needed money amount.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
	public struct SomethingBrokenEvent
	{
		public string ID { get; private set; }

		public SomethingBrokenEvent(string id)
		{
			ID = id;
		}
	}
	
	public struct SpendMoneyFalseEvent
	{
		public uint NeededMoney { get; private set; }

		public SpendMoneyFalseEvent(uint neededMoney)
		{
			NeededMoney = neededMoney;
		}
	}
}
