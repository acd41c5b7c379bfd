/*
 * Holds a serialized array of equipment slots and a Setup method whose body is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
	public class PlayerSlotsView : MonoBehaviour
	{
		[SerializeField] private EquipmentSlot[] _slots;

		public void Setup()
		{
			
		}
	}
}
