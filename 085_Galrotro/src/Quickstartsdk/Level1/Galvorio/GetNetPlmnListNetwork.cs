/*
 * One <Network> entry of the PLMN list, with its four child elements read as strings.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    public class GetNetPlmnListNetwork
    {
        #region Properties
        public string State { get; set; }
        public string ShortName { get; set; }
        public string Numeric { get; set; }
        public string Rat { get; set; }
        #endregion
    }
}
