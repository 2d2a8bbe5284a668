/*
 * Declares GalvorioSmsData, a public class with no members.
 */
using System.Xml.Serialization;
namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    public class GalvorioSmsData
    {
    }
}
