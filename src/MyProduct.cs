/*
 * Holds a Unity IAP product's definition, metadata and purchase state as plain settable
 * properties, with no logic.
 */
using System;
using UnityEngine.Purchasing;

public class MyProduct
{
    public ProductDefinition definition { get; set; }
    public ProductMetadata metadata { get; set; }
    public Boolean availableToPurchase { get; set; }
    public string transactionID { get; set; }
    public Boolean hasReceipt { set; get; }
    public string receipt { get; set; }
}
