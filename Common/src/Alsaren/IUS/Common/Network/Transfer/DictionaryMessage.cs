using System.Collections.Generic;

namespace Alsaren.IUS.Common.Network.Transfer
{
    /// <summary>
    /// A message that carries named values beside its fields; the account it is sent for is one of
    /// them.
    /// </summary>
    public class DictionaryMessage : Message
    {
        private const string AccountIdKey = "AccountId";

        /// <summary>The named values.</summary>
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The account id the message is sent for, or null when none is set.
        /// </summary>
        public string GetAccountId()
        {
            return Values.TryGetValue(AccountIdKey, out var id) ? id : null;
        }

        /// <summary>
        /// Sets the account id the message is sent for.
        /// </summary>
        public void SetAccountBaseId(string accountId)
        {
            Values[AccountIdKey] = accountId;
        }
    }
}
