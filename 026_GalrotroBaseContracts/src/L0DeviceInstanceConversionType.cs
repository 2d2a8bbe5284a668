/*
 * Conversion kinds numbered Unknown 0 through Zte_2 4. Each alias below reuses one of them; for
 * example, PcUi and ConvertToModem_Type_Galvorio1 both equal Galvorio_1, which is 2. Because
 * values repeat, Enum.ToString on such a value may return any of its names.
 */
namespace Galrotro.Base.Contracts
{
    public enum L0DeviceInstanceConversionType
    {
        Unknown,
        None,
        Galvorio_1,
        Zte_1,
        Zte_2,

        // Names the core/GUI use
        NoConversion = None,
        ConvertToModem_Type_Galvorio1 = Galvorio_1,
        ConvertToModem_Type_Zte1 = Zte_1,
        ConvertToModem_Type_Zte2 = Zte_2,
        PcUi = Galvorio_1,
        PcUiCd = Zte_1,
        Win7Ui = Zte_2,
    }
}
