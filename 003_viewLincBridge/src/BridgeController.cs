/*
 * Keeps one Bridge per source name and routes connect, disconnect and acknowledge calls to it by
 * that name. Connect creates a bridge on first use and reuses it afterwards. Disconnect and Ack on
 * an unknown name return a fixed error text instead of throwing. Stop disconnects every bridge but
 * leaves them in the dictionary, so a later Connect reuses them.
 */
using System.Collections.Generic;

namespace viewLinc_Bridge
{
    public class BridgeController
    {
        /// <summary>
        /// Keyed by source name; entries are added only by Connect and never removed.
        /// </summary>
        Dictionary<string, Bridge> _bridges = new Dictionary<string, Bridge>();
        private const string _errorSourceNotFound = "The specified source could not be found";

        public void Stop()
        {
            foreach(Bridge bridge in _bridges.Values)
            {
                bridge.Disconnect();
            }
        }
        public string Connect(string sourceName, string address, string username, string password)
        {
            if (!_bridges.ContainsKey(sourceName))
            {
                _bridges.Add(sourceName, new Bridge(sourceName));
            }

            return _bridges[sourceName].Connect(address, username, password); 
        }

        public string Disconnect(string sourceName)
        {
            if (_bridges.ContainsKey(sourceName))
            {
                return _bridges[sourceName].Disconnect();
            }

            return _errorSourceNotFound;
        }

        public string Ack(string sourceName, string id, string actionTaken, string comment)
        {
            if (_bridges.ContainsKey(sourceName))
            {
                return _bridges[sourceName].Ack(id, actionTaken, comment);
            }

            return _errorSourceNotFound;
        }
    }
}
