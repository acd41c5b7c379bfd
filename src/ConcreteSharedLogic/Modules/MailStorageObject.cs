/*
 * MessagePack state of the mail storage: the list of mail entries, key 0.
 */
using System.Collections.Generic;
using MessagePack;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject()]
    public class MailStorageObject
    {
        [Key(0)] public List<MailObject> MailObjects;
    }
}
