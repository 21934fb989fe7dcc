/*
 * Holds one alarm event record as string properties, plus a nested acknowledgement detail object.
 * ToString renders the record as XML by serializing it with XmlSerializer and reparsing the
 * result. IsStateUpdate compares this event with a newer copy of the same alarm to tell whether it
 * gained an off time or an acknowledge time.
 */
using System.Runtime.Serialization.Json;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace viewLinc_Bridge
{
    public class ViewLincEvent
    {
        public ViewLincEvent()
        {
            // Both host fields start as "UNKNOWN" and keep that value unless something sets them
            // later.
            host_id = "UNKNOWN";
            host_description = "UNKNOWN";
        }

        public string alarm_link_id { get; set; }
        public string ack_comments { get; set; }
        public string ack_action_taken { get; set; }
        public string logger_description { get; set; }
        public string duration { get; set; }
        public string id { get; set; }
        public string zone { get; set; }
        public string alarm_id { get; set; }
        public string color { get; set; }
        public string state { get; set; }
        public ViewLincEventAckDetails ack_details { get; set; }
        public string when_condition { get; set; }
        public string serial_number { get; set; }
        public string description { get; set; }
        public bool deleted { get; set; }
        public string timestamp { get; set; }
        public string logger_id { get; set; }
        public string when_off { get; set; }
        public string host_id { get; set; }
        public string data { get; set; }
        public string channel_description { get; set; }
        public string err { get; set; }
        public string when_on { get; set; }
        public string acknowledger_user_id { get; set; }
        public string acknowledgement { get; set; }
        public string threshold_id { get; set; }
        public string channel_id { get; set; }
        public string duration_sec { get; set; }
        public string repeats { get; set; }
        public string when_ack { get; set; }
        public string host_description { get; set; }

        public override string ToString()
        {
            XmlSerializer xs = new XmlSerializer(typeof(ViewLincEvent));
            using (StringWriter sw = new StringWriter())
            {
                xs.Serialize(sw, this);
                // Parsing into an XElement and calling ToString drops the XML declaration that the
                // serializer writes and returns indented element text.
                return XElement.Parse(sw.ToString()).ToString();
            }
        }

        /// <summary>
        /// Returns true only when this event lacks a timestamp that the candidate has, so the
        /// candidate clears or acknowledges this alarm. Null, empty or the literal text "null" counts
        /// as missing on both sides.
        /// </summary>
        public bool IsStateUpdate(ViewLincEvent candidate)
        {
            // The off time counts first: for example, an empty or "null" when_off here against "x"
            // on the candidate returns true without checking the acknowledge times.
            if (string.IsNullOrEmpty(this.when_off) || this.when_off=="null")
            {
                if(!string.IsNullOrEmpty(candidate.when_off) && candidate.when_off != "null"){
                   return true;
                }

            }
            // Reached when this event already has an off time or the candidate still lacks one, so
            // an acknowledgement alone can still mark an update.
            if (string.IsNullOrEmpty(this.when_ack) || this.when_ack == "null")
            {
                if (!string.IsNullOrEmpty(candidate.when_ack) && candidate.when_ack != "null")
                {
                    return true;
                }
            }

            // False when neither timestamp newly appears, such as when both were already set here
            // or the candidate lacks both.
            return false;
        }
    }
}
