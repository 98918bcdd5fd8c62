/*
 * String constants naming the stored properties that record Syvato registration, the Syvato item
 * id, the sync flag, the sync session id and deletion from Syvato.
 */
namespace Syvato.Client.Outlook
{
    internal class Const
    {
        public const string PropertyName_IsRegistered = "RegisteredInSyvato";
        public const string PropertyName_SyvatoItemId = "SyvatoItemId";
        public const string PropertyName_SyncWithSyvato = "SyncWithSyvato";
        public const string PropertyName_SyncSessionId = "SyncSessionId";
        public const string PropertyName_IsDeletedFromSyvato = "IsDeletedFromSyvato";
    }
}
