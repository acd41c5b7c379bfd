/*
 * Declares a public class that has no fields, methods or other members.
 */
using SimpleUI.Inventory;
using UnityEngine;

public class PlayerPocketStorageProxy
{
}
