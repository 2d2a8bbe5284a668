/*
 * Empty Reset markers for the request and the reply; each serializes as a bare element.
 */
namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class QuickStartResultsRequestReset
    {
        
    }

    public class QuickStartResultsResponseReset
    {
        
    }
}
