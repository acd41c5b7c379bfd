/*
 * Holds the player's money in a SafeLong, starting at 30 in a new state. Money is added and spent
 * through internal methods that change the single stored value.
 */
using MessagePack;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
	public class MoneyModule : ModuleBase<MoneyModuleState>
	{
		public MoneyModule(SharedLogicCore sharedLogic) : base(sharedLogic)
		{
		}

		public long GetMoneyAmount() {
			return State.AmountOfMoney.Value;
		}
		
		internal void AddMoney(uint amount)
		{
			State.AmountOfMoney.Value += amount;
		}

		/// <summary>
		/// Deducts only when the balance covers the amount. Otherwise it pushes
		/// SpendMoneyFalseEvent and leaves the balance unchanged. Example: with 30, spending 50
		/// gives 30 - 50 = -20, so the result is false.
		/// </summary>
		internal bool SpendMoney(uint amount)
		{
			if (State.AmountOfMoney.Value - amount >= 0)
			{
				State.AmountOfMoney.Value -= amount;
				return true;
			}

			SharedLogic.EventManager.PushEvent(new SpendMoneyFalseEvent(amount));
			return false;
		}

		protected override void MakeDefaultStateProtected()
		{
			State = new MoneyModuleState()
			{
				AmountOfMoney = new SafeLong()
			};

			State.AmountOfMoney.Value = 30;
		}
	}

	[MessagePackObject()]
	public class MoneyModuleState
	{
		[Key(0)] public SafeLong AmountOfMoney;
	}
}
