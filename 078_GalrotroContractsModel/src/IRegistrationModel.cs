/*
 * Registration contract: whether it is required, its page, settable submission and registration
 * dates, and a start call.
 */
using System;

namespace Galrotro.Contracts.Model
{
    public interface IRegistrationModel
    {
        bool RegistrationRequired { get; }
        string RegistrationPage { get; }
        DateTime SubmissionDate { get; set; }
        DateTime RegistrationDate { get; set; }

        void BeginRegistration();
    }
}
