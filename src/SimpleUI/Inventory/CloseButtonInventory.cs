/*
 * An empty Unity component that declares no fields or behaviour of its own.
 */
using UnityEngine;

namespace SimpleUI.Inventory 
{
   public class CloseButtonInventory : MonoBehaviour
   {
   }
}
