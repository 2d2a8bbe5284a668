/*
 * Thirteen failure kinds numbered 0 to 12 by position; ParameterException is 0, so an unset value
 * reads as it, and reordering them changes the stored numbers.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
   internal enum WisprFailureType
   {
      ParameterException,
      HttpException,
      MessageBodyException,
      XmlException,
      MissingXml,
      MalformedXml,
      LoginFailed,
      RadiusServerErrorOrTimeout,
      NetworkAdministratorError,
      AccessGatewayInternalError,
      UnknownResponseCode,
      BusinessLogicException,
      PlugInException,
   }
}
