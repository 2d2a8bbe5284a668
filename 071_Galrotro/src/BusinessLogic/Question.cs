using System;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Represends <see cref="IQuestion">IQuestion</see> interface.
    /// </summary>
    sealed internal class Question : IQuestion
    {
        #region IQuestion implementation

        /// <summary>
        /// Gets question message;
        /// </summary>
        public string QuestionMessage { get; private set; }

        /// <summary>
        /// Gets answer container;
        /// </summary>
        /// <value>
        /// Object implements <see cref="IAnswer">IAnswer</see> interface.
        /// </value>
        public IAnswer Answer { get; private set; }
        #endregion

        /// <summary>
        /// Construct question interface.
        /// </summary>
        /// <param name="question">Question message</param>
        public Question(string question)
        {
            this.QuestionMessage = question;
            this.Answer = new Answer();
        }
    }
}
