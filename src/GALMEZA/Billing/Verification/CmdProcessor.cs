/*
 * Declares CmdProcessor, a class that has no members and no behaviour.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public class CmdProcessor
    {
    }
}
