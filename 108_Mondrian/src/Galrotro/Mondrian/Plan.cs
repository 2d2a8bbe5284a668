/*
 * Holds a plan as a tree of plain data: Plan is the root class, and every other type is a struct
 * whose leaves are strings, with no parsing or validation here. A Product reaches prices through
 * Charges, then Subscription or OneTimeCharge, then Price, and dates through Validity, then
 * Activation or Expiration. Balance forms a separate subtree through Period and ProductOfBalance.
 * Array fields stay null until assigned. Nested struct fields are copied by value, so changing a
 * copy does not change the tree.
 */
namespace Galrotro.Mondrian
{
    public class Plan
    {
        public string Payment;
        public Product[] Products;
        /// <summary>
        /// The field shares its name with its element type, so inside Plan the bare name Allowance
        /// refers to this array.
        /// </summary>
        public Allowance[] Allowance;
        public Contract Contract;
        public Billing Billing;
        public Validity Validity;
        public TopUp[] TopUp;
    }

    #region 计划树

    public struct AccountBilling
    {
        public string BillPayer;
        public string BillingAccountNumber;
        public string BillingEntityNumber;
    }
    public struct Activation
    {
        public string Date;
    }
    public struct Allowance
    {
        public string Network;
        public string Type;
        public string Name;
        /// <summary>
        /// Conditions are name and value string pairs; an allowance can carry any number of them,
        /// or null.
        /// </summary>
        public Condition[] Condition;
        public string Unit;
        /// <summary>
        /// Kept as text like every other leaf, so any flag meaning is left to the code that reads
        /// it.
        /// </summary>
        public string Unlimited;
        public string Entitlement;
        public string Remaining;

        public string Timestamp;
    }
    public struct Balance
    {
        public string Payment;
        public Period Period;
        /// <summary>
        /// Each entry is a ProductOfBalance, not a Product: it carries one Allowance instead of
        /// charges and validity.
        /// </summary>
        public ProductOfBalance[] Product;
    }
    public struct Billing
    {
        public string Next;
    }
    public struct Charges
    {
        public Subscription Subscription;
        public OneTimeCharge OneTimeCharge;
        public OutOfBundleCharge[] OutOfBundleCharge;
    }
    public struct Condition
    {
        public string Name;
        public string Value;
    }
    public struct Consumption
    {
        public string Level;
        public string Unit;
    }
    public struct Contract
    {
        public string Start;
        public string End;
        public Recommitment Recommitment;
    }

    public struct Expiration
    {
        public string Date;
        /// <summary>
        /// Expiration carries both a date and a consumption level with its unit.
        /// </summary>
        public Consumption Consumption;
    }
    public struct OneTimeCharge
    {
        public Price Price;
        public string Description;
    }
    public struct OutOfBundleCharge
    {
        public string Name;
        public string Value;
    }
    public struct Period
    {
        public string Start;
    }
    public struct Price
    {
        public string Amount;
        public string Currency;
    }
    public struct Product
    {
        public string Type;
        public string Id;
        public string Name;
        public string Description;
        public Condition[] TermsAndConditions;
        public string ReferenceUri;
        /// <summary>
        /// Because Charges is a struct, an unset product still has a Charges value whose strings
        /// and array are null.
        /// </summary>
        public Charges Charges;
        public Validity Validity;
    }
    public struct ProductOfBalance
    {
        public string Type;
        public string Id;
        public string Description;
        public Allowance Allowance;
    }
    public struct Recommitment
    {
        public string Earliest;
        public string Latest;
        /// <summary>
        /// Recommitment reuses Condition for its terms, the same name and value pair type as
        /// Product.TermsAndConditions.
        /// </summary>
        public Condition[] TermsAndConditions;
    }
    public struct Segment
    {
        public string Name;
        public string Value;
    }
    public struct Status
    {
        public string Current;
        public string Reason;
    }
    public struct Subscription
    {
        public Price Price;
        public string Description;
        public string Interval;
        public string AutoRenew;
        public string Length;
    }
    public struct TopUp
    {
        public Price Price;
        public Validity Validity;
        /// <summary>
        /// The method is free text alongside the top-up's price and validity.
        /// </summary>
        public string Method;
    }
    /// <summary>
    /// Shared by Plan, Product and TopUp to hold an activation date and an expiration.
    /// </summary>
    public struct Validity
    {
        public Activation Activation;
        public Expiration Expiration;
    }
    #endregion
}
