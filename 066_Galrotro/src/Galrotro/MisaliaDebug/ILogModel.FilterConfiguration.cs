using System.Collections;
using System.IO;

namespace Galrotro.MisaliaDebug
{
    ///<summary>
    /// MVP Pattern: Layer - Model
    ///</summary>
    public interface ILogModel
    {
        ///<summary>
        /// Method get all filter criteria out of the view and returns a collection of matching lines
        ///</summary>
        ///<returns>
        /// Contains all result lines
        ///</returns>
        Stream GetRelevantLinesFromStream(System.IO.Stream logStream,
                                          FilterConfiguration filterConfiguration);

        ///<summary>
        /// Method get all filter criteria out of the view and returns a collection of matching lines
        ///</summary>
        ///<returns>
        /// Contains all result lines
        ///</returns>
        Stream GetRelevantLines(ArrayList content,
                                               FilterConfiguration filterConfiguration);

        ///<summary>
        /// Method get all filter criteria out of the view 
        /// and returns a collection of matching lines
        ///</summary>
        ///<returns>
        /// Contains all result lines
        ///</returns>
        Stream GetRelevantLinesLessMemory(Stream content,
                                               FilterConfiguration filterConfiguration);
        /// <summary>
        /// Unlike the other filter methods, this returns nothing and writes matching lines into the
        /// caller's writer, so the caller owns and must flush and close it.
        /// </summary>
        void GetRelevantLinesWithTimeFilter(Stream content,
                                               FilterConfiguration filterConfiguration,
                                               StreamWriter outputStream);
    }
}
