/*
 * Links the SDK-facing JalnetiaUssdCommands object to the handling layer. SetObject creates or
 * drops that child according to a flag. A request from the child is checked for identity, logged,
 * checked for valid parameters and handed to PerformThreadOperation together with
 * SendUssdCommandCalled. A result returns through TriggerOnSendUssdCommand, which validates it and
 * forwards it to the current child. informationLock guards the child reference and the flag. Until
 * SetObject(true) has run, requests and results are only logged as invalid.
 */
using System;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
  internal class UssdCommandsParent
  {
    internal event SdkAction<string,object> SendUssdCommandCalled;
    
    /// <summary>
    /// Requests from any object other than the current child are dropped after logging.
    /// </summary>
    internal void SendUssdCommand(JalnetiaUssdCommands child, string ussdCommand, object state)
    {
      FunctionWithUssdCommandAndState(child, ussdCommand, state, "SendUssdCommand", FunctionType.UssdCommandsSendUssdCommand, SendUssdCommandCalled);
    }

    internal void TriggerOnSendUssdCommand(string ussdResponse, object state, JalnetiaError error)
    {
      TriggerCallbackWithUssdResponseAndResult(ussdResponse, state, error, "OnSendUssdCommand", CallbackType.UssdCommandsOnSendUssdCommand);
    }

    internal void SetObject(bool ussdCommandsExist)
    {
      lock (informationLock)
      {
        this.ussdCommandsExist = ussdCommandsExist;
        // A second SetObject(true) keeps the existing child, so references already given out stay
        // valid. A later SetObject(false) clears it.
        if (!IsCorrectJalnetiaObject() && this.ussdCommandsExist)
        {
          jalnetiaUssdCommands = new JalnetiaUssdCommands(parent);
        }
        else if (IsCorrectJalnetiaObject() && !this.ussdCommandsExist)
        {
          jalnetiaUssdCommands = null;
        }
      }
    }

    internal JalnetiaUssdCommands GetObject()
    {
      lock (informationLock)
      {
        return jalnetiaUssdCommands;
      }
    }

    private bool IsCorrectJalnetiaObject()
    {
      return (jalnetiaUssdCommands != null);
    }

    private bool IsCorrectChild(JalnetiaUssdCommands child)
    {
      lock (informationLock)
      {
        // A null child, or having no current object, means false before the comparison runs.
        if ((child == null) || (!IsCorrectJalnetiaObject())) return false;
        return (jalnetiaUssdCommands == child);
      }
    }

    private void FunctionWithUssdCommandAndState(JalnetiaUssdCommands child, string ussdCommand, object state, string functionName, FunctionType functionType, Delegate threadFunction)
    {
      // The lock is released once this check returns, so the thread operation starts without
      // holding informationLock.
      if (!IsCorrectChild(child))
      {
        ParentFunctions.LogInvalidObject(ModuleName, functionName);
        return;
      }

      string stateAsString = SdkConvert.StateToString(state);
      ParentFunctions.LogParameters(ModuleName, functionName, "ussdCommand={0}; state={1}", ussdCommand, stateAsString);

      // Parameters are logged before these checks, so invalid values still show up in the log.
      FunctionParameterChecker.CheckState(state);
      FunctionParameterChecker.CheckUssdCommand(ussdCommand);

      ParentFunctions.PerformThreadOperation(functionType, threadFunction, ussdCommand, state);
    }

    private void TriggerCallbackWithUssdResponseAndResult(string ussdResponse, object state, JalnetiaError error, string functionName, CallbackType callbackType)
    {
      var result = new JalnetiaRequestResult(state, error);
      // Invalid input ends the callback before any logging takes place.
      bool continueFunction = CallbackParameterChecker.IsCorrectUssdResponse(ussdResponse) && CallbackParameterChecker.IsCorrectRequestResult(result);
      if (!continueFunction) return;
      string resultAsString = SdkConvert.ToString(result);
      ParentFunctions.LogParameters(ModuleName, functionName, "ussdResponse={0}; result={1}", ussdResponse, resultAsString);

      // The lock is held while the child's callback runs, so SetObject cannot swap the object
      // during delivery.
      lock (informationLock)
      {
        if (!IsCorrectJalnetiaObject())
        {
          ParentFunctions.LogInvalidObject(ModuleName, functionName);
          return;
        }

        switch (callbackType)
        {
          case CallbackType.UssdCommandsOnSendUssdCommand:
            jalnetiaUssdCommands.TriggerOnSendUssdCommand(ussdResponse, result);
            break;
          default:
            ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
            break;
        }
      }
    }

    internal UssdCommandsParent(SdkHandling parent)
    {
      if (parent == null) throw new ArgumentNullException("parent");
      this.parent = parent;
      informationLock = new object();
      jalnetiaUssdCommands = null;
      ussdCommandsExist = false;
    }

    private const string ModuleName = "JalnetiaUssdCommands";
    private readonly SdkHandling parent;
    private readonly object informationLock;
    private JalnetiaUssdCommands jalnetiaUssdCommands;
    private bool ussdCommandsExist;
  }
}
