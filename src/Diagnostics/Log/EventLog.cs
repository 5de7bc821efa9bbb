/*
 * Declares an internal EventLog class that holds nothing and has only an empty constructor.
 */
using System.Net.Sockets;
using System.Diagnostics;



namespace MSLib.Diagnostics.Log
{
    class EventLog
    {
        public EventLog()
        {
            
        }
    }
}
