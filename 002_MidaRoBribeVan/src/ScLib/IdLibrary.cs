// <summary> Class IdLibrary
//    Shared identifiers of the library.
// </summary>
namespace MidaRo.ScLib
{
    public class IdLibrary
    {
        // How much of a list ListLogit writes: GTLIST one line an item, LOG_DIRE each item's
        // name and area.
        public enum LogDocDepth
        {
            GTLIST,

            LOG_DIRE
        }
    } // END of class IdLibrary
} // END of namespace MidaRo.ScLib
