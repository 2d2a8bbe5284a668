/*
 * Names the account kinds; Unknown is the zero default and CreditLimit is another name for
 * Prepaid, sharing its value 2.
 */
using System;

namespace Galrotro.Base.Contracts
{
	[Serializable]
    public enum AccountType
    {
        Unknown = 0, 
        Contract = 1,
        Prepaid = 2,
        WebSession =4,
        Custom = 16,
        CustomWebSession =32,
        CreditLimit = Prepaid,
    }
}
