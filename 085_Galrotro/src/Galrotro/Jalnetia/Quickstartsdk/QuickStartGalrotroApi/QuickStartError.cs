/*
 * Error element nested in SIM responses; ErrorCode declares no readable fields.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QuickStartError
    {
        public ErrorCode ErrorCode { get; set; }
    }

    public class ErrorCode
    {
    }
}
