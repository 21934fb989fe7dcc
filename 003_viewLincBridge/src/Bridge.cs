/*
 * Keeps the event log in step with one viewLinc server's alarm list. Connect stores the address
 * and a Basic authorization header, reads /events once, logs every event, and starts a timer that
 * calls Poll every five seconds. Poll reads the list again and logs only ids it has not seen or
 * events that IsStateUpdate reports as changed. Connect, Disconnect and Poll share _events and
 * _pollTimer under _lock, while Ack posts without taking it and uses the address and header that
 * Connect stored. The public methods return "OK" or an exception's message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;

namespace viewLinc_Bridge
{
    /// <summary>
    /// The client of one viewLinc server for one source. New alarms and their state updates go to
    /// the event log as XML.
    /// </summary>
    public class Bridge
    {
        private const string _success = "OK";
        private const string _eventSource = "viewLincBridge";
        /// <summary>
        /// In milliseconds; used both as the timer's first delay and as its period.
        /// </summary>
        private const int _pollInterval = 5000;

        private string _sourceName;
        private string _address;
        private string _authorization;
        private Timer _pollTimer;
        /// <summary>
        /// The last logged version of each event, keyed by id, which lets a poll tell a new alarm
        /// or an update from one already written.
        /// </summary>
        private Dictionary<string, ViewLincEvent> _events = new Dictionary<string, ViewLincEvent>();
        /// <summary>
        /// Needed because the timer runs Poll on a pool thread while Connect or Disconnect may run
        /// on the caller's thread.
        /// </summary>
        private object _lock = new object();

        public Bridge(string sourceName)
        {
            _sourceName = sourceName;
        }

        /// <summary>
        /// Reads the server's events once and starts polling. A failure returns the exception's
        /// message and leaves polling stopped.
        /// </summary>
        public string Connect(string address, string username, string password)
        {
            lock (_lock)
            {
                // Disconnect takes the same lock again on this thread, which C# locks allow;
                // stopping the old timer first keeps two timers from polling at once.
                Disconnect();
                _address = address;
                // For example, user "u" and password "p" give Base64 of "u:p", so the header is
                // "Basic dTpw".
                _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
                // Cleared so that a reconnect logs every current event again as new.
                _events.Clear();

                try
                {
                    foreach (ViewLincEvent item in ReadEvents())
                    {
                        _events[item.id] = item;
                        WriteEntry(item.ToString(), EventLogEntryType.Information);
                    }
                }
                catch (Exception e)
                {
                    // Returning here skips creating the timer; the address and header set above
                    // stay in place, so Ack can still be tried.
                    return e.Message;
                }

                // The first poll comes one interval after Connect, not at once.
                _pollTimer = new Timer(o => Poll(), null, _pollInterval, _pollInterval);
                return _success;
            }
        }

        public string Disconnect()
        {
            lock (_lock)
            {
                // With no timer running, Disconnect does nothing and still returns OK.
                if (_pollTimer != null)
                {
                    _pollTimer.Dispose();
                    _pollTimer = null;
                }
            }

            return _success;
        }

        public string Ack(string id, string actionTaken, string comment)
        {
            try
            {
                using (WebClient client = NewClient())
                {
                    NameValueCollection form = new NameValueCollection();
                    form.Add("ack_action_taken", actionTaken);
                    form.Add("ack_comments", comment);
                    // EscapeDataString keeps the id in one path segment; an id "a/b" is sent as
                    // "a%2Fb".
                    client.UploadValues(_address + "/events/" + Uri.EscapeDataString(id) + "/ack", "POST", form);
                }

                return _success;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// An unknown id is a new alarm; a known one is replaced only by a state update.
        /// </summary>
        private void Poll()
        {
            lock (_lock)
            {
                // A poll already waiting when Disconnect ran does nothing.
                if (_pollTimer == null)
                {
                    return;
                }

                try
                {
                    foreach (ViewLincEvent candidate in ReadEvents())
                    {
                        ViewLincEvent known;
                        // A known id whose candidate is not a state update keeps the stored
                        // version and is not logged again. Ids that the server stops listing stay
                        // in _events.
                        if (!_events.TryGetValue(candidate.id, out known) || known.IsStateUpdate(candidate))
                        {
                            _events[candidate.id] = candidate;
                            WriteEntry(candidate.ToString(), EventLogEntryType.Information);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The timer keeps running after a failed poll, so the next interval tries
                    // again; events logged before the failure stay recorded and are not logged
                    // twice.
                    WriteEntry("viewLinc source " + _sourceName + " could not be polled - " + e.Message, EventLogEntryType.Error);
                }
            }
        }

        private ViewLincEvent[] ReadEvents()
        {
            using (WebClient client = NewClient())
            using (MemoryStream stream = new MemoryStream(client.DownloadData(_address + "/events")))
            {
                // The body must be a JSON array of events; anything else throws to the caller,
                // which returns or logs the message.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ViewLincEvent[]));
                return (ViewLincEvent[])serializer.ReadObject(stream);
            }
        }

        private WebClient NewClient()
        {
            WebClient client = new WebClient();
            // Each request gets a fresh client, so every call carries the header that Connect
            // stored.
            client.Headers[HttpRequestHeader.Authorization] = _authorization;
            return client;
        }

        private static void WriteEntry(string message, EventLogEntryType type)
        {
            // Entries go under the fixed source "viewLincBridge" for every Bridge; only Poll's
            // error text names _sourceName.
            EventLog.WriteEntry(_eventSource, message, type);
        }
    }
}
