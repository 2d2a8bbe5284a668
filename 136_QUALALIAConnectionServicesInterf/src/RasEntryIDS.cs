/*
 * The named values are zero, -1 and -2; a member name notes that any count of seconds may be cast
 * here.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum RasEntryIDS
    {
        Disabled = -1,
        YOU_CAN_ALSO_CAST_ANY_NUMBER_OF_SECONDS_TO_THIS_TYPE = -2,
        UseGlobalValue = 0,
    }
}
