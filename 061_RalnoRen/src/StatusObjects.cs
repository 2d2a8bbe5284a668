using Galrotro.MisaliaApi.Contracts;

namespace RalnoRen
{
    public class DbInfo
    {
        /// <summary>
        /// Only the Galrotro cell-id source has its own colour; every other source is drawn grey.
        /// </summary>
        public static string ConvertDbSourceToColour(PositionDataType locationType)
        {
            switch (locationType)
            {
                case PositionDataType.GalrotroCellId:
                    return DbRadiusColours.VfDbRadius;
                
                default:
                    return DbRadiusColours.NoSouceRadius;
            }
        }
    }

    internal class DbRadiusColours
    {        
        public static string VfDbRadius = "red";
        public static string OpenCellidRadius = "blue";
        public static string NoSouceRadius = "grey";
    }    
}
