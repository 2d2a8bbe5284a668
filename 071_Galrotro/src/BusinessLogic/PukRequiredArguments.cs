namespace Galrotro.BusinessLogic
{
    using Galrotro.Core.Contracts;

    internal class PukRequiredArguments : IPukRequiredArguments
    {
        public PukRequiredArguments()
        {
            // Result is created up front, so handlers can fill it without a null check unless a
            // caller replaces it.
            this.Result = new PukRequiredResult();
        }

        /// <summary>
        /// Gets or sets the attempts remaining.
        /// </summary>
        /// <value>The attempts remaining.</value>
        public int AttemptsRemaining { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public IPukRequiredResult Result { get; set; }
    }
}
