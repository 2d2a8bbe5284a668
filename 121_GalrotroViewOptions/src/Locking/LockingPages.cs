using System;
using Galrotro.Base.Contracts;

namespace Galrotro.View.Options.Locking
{
	#region Interfaces for screen interactions
	#region Set Locking Code

	/// <summary>
	/// The view raises the events, and the Process methods hand results back to it.
	/// </summary>
	public interface ISetLockingCodeView
  {
    /// <summary>
    /// Asks whether a proposed code is acceptable; the handler answers with a bool through the
    /// request.
    /// </summary>
    event Action<RequestWithResponsePin<LockingCodeValidationRequest, bool>> OnValidateLockingCode;
    /// <summary>
    /// The two strings match the code and confirmation pair taken by
    /// ILockingCodeConfirmation.ProcessConfirmLockingCode.
    /// </summary>
    event MisaliaAction<string, string> OnConfirmLockingCode;
    
    void ProcessLockingCodeValidated(bool isValid);
    void ProcessLockingCodeConfirmed(LockingCodeConfirmationInfo info);

    /// <summary>
    /// Checks a single typed character; the handler answers with a bool through the request.
    /// </summary>
    event Action<RequestWithResponsePin<Char, bool>> OnValidateKeyCode;


  }
	#endregion
	
	#region Change Locking Code

	/// <summary>
	/// The old and new codes each have their own confirm event and their own Process callback, so
	/// each result must go to the matching method.
	/// </summary>
	public interface IChangeLockingCodeView
	{
		event MisaliaAction<string, string> OnConfirmOldLockingCode;
		event Action<RequestWithResponsePin<LockingCodeValidationRequest, bool>> OnValidateNewLockingCode;
		event MisaliaAction<string, string> OnConfirmNewLockingCode;

		void ProcessOldLockingCodeConfirmed(LockingCodeConfirmationInfo info);
		void ProcessNewLockingCodeConfirmed(LockingCodeConfirmationInfo info);

		event Action<RequestWithResponsePin<Char, bool>> OnValidateKeyCode;

  }
	#endregion
	#region Enter Locking Code
	/// <summary>
	/// Only entry of an existing code: there is no validation of a new code here, only the key
	/// check and the confirmation.
	/// </summary>
	public interface IEnterLockingCodeView
	{
		event Action<RequestWithResponsePin<Char, bool>> OnValidateKeyCode;

	  event MisaliaAction<string, string> OnConfirmLockingCode;
	  
		void ProcessLockingCodeConfirmed(LockingCodeConfirmationInfo info);
	}
	#endregion
	#endregion
	#region Interfaces for Validation
	/// <summary>
	/// Interface for passing locking code validation request from views to presenters
	/// </summary>
	public interface ILockingCodeValidation
	{
		/// <summary>
		/// Validates a locking code against previously stored locking codes,
		/// and provides a validate flag in the response
		/// </summary>
		void ProcessValidateLockingCode(RequestWithResponsePin<LockingCodeValidationRequest, bool> request);
	}
	/// <summary>
	/// Interface for passing key code validation request from views to presenters
	/// </summary>
	public interface IKeyCodeValidation
	{
		/// <summary>
		/// Validates a key code against previously stored sim keys and d+2 keys,
		/// and provides a validate flag in the response
		/// </summary>
		void ProcessValidateKeyCode(RequestWithResponsePin<Char, bool> request);
	}
	#endregion
	#region Interfaces for confirmation
	/// <summary>
	/// Interface for notifying locking code confirmation event between model and presenter
	/// </summary>
	public interface ILockingCodeConfirmation
	{
		/// <summary>
		/// Event to notify locking code confirmation event between model and presenter
		/// </summary>
		event Action<LockingCodeConfirmationInfo> OnLockingCodeConfirmed;
		/// <summary>
		/// Confirms a locking acquired from view  
		/// </summary>
		void ProcessConfirmLockingCode(string code, string confirmation);
		/// <summary>
		/// Takes the same code and confirmation pair as ProcessConfirmLockingCode.
		/// </summary>
		void ProcessValidateNewLockingCode(string code, string confirmation);
	}
	#endregion
}
