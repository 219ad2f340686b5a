/*
 * Extends Socket with a liveness check that reports false when a read poll finds no pending bytes
 * or when polling throws.
 */
using System;
using System.Net.Sockets;

namespace com.garrarel.snowstorm.communication.channel.tcp
{
    static class SocketExtensions
    {
        public static bool IsConnected(this Socket socket, int pollTime)
        {
            // http://stackoverflow.com/questions/2661764/how-to-check-if-a-socket-is-connected-disconnected-in-c
            try 
            { 
                // Poll returns true for readable data, a closed peer or an error, and Available ==
                // 0 rules out the data case.
                return !(socket.Poll(pollTime, SelectMode.SelectRead) && socket.Available == 0); 
            }
            catch (SocketException) 
            { 
                return false; 
            }
            catch (ObjectDisposedException)
            {                
                return false;
            }
        }
    }
}
