/*
 * Turns one request string holding XML into a single call on the remote service and returns a
 * plain-text reply. ProcessRequest trims the text, parses it into an XElement and dispatches on
 * the root element name to a Forward method. Each Forward method reads its child elements in a
 * fixed order and converts bool, int and enum values. It returns the first validation message for
 * a missing or malformed field. A valid request is sent through the service helper up to three
 * times, using the First, Second and Third attempt values. The reply is "OK" or the WCF prefix
 * plus the last failure message, and the class keeps no state between requests.
 */
using System;
using System.Linq;

using System.Xml.Linq;

using Mobile_911_Bridge_Outbound;

namespace Mobile_911_Bridge
{
    //  The NamedPipeProcessor makes no assumptions about the content of the request except that it's valid Xml
    //  The NamedPipeProcessor can handle arbitrary protocol since it just translates the request into a client proxy method call
    //  It creates an error response if:
    //      (1) A request is empty
    //      (2) A request cannot be parsed
    //      (3) A request cannot be interpreted

    public class NamedPipeProtocol
    {
        #region Protocol

        // success response
        public static string _success = "OK"; 

        // response elements
        private static string _errorParsing = "The request could not be parsed.";
        /// <summary>
        /// Returned when the request is null or empty, or becomes empty once whitespace and
        /// trailing NUL characters are trimmed.
        /// </summary>
        private static string _errorEmpty = "The request appears empty";
        /// <summary>
        /// Returned for well-formed XML whose root name matches none of the six handled names; the
        /// match is exact and case-sensitive, so &lt;TestServer/&gt; lands here.
        /// </summary>
        private static string _errorUnrecognizedRequest = "The request is not recognized";

        // method element pseudonyms
        private static string _errorMissingAddress = "The element address is required";
        /// <summary>
        /// Each Forward method stops at the first problem, so a request missing both address and id
        /// receives only the address message.
        /// </summary>
        private static string _errorMissingId = "The element id is required";
        private static string _errorMissingBody = "The element body is required";
        private static string _errorMissingActive = "The element active is required";
        private static string _errorMissingAcked = "The element acked is required";
        private static string _errorMissingDescription = "The element description is required";
        /// <summary>
        /// Used when the error request has no child named type; the element read is type, not
        /// errorType.
        /// </summary>
        private static string _errorMissingErrorType = "The element errorType is required";
        private static string _errorMissingItemCount = "The element itemCount is required";
        private static string _errorMissingItemNumber = "The element itemNumber is required";
        private static string _errorMissingStatus = "The element status is required";
        /// <summary>
        /// Likewise used when the health request has no child named type.
        /// </summary>
        private static string _errorMissingHealthResponseType = "The element healthResponseType is required";
        private static string _errorMissingReportNumber = "The element reportNumber is required";

        // method argument enums
        private static string _errorBadErrorType = "The element errorType must be one of {Error, Informational, Standby}";
        /// <summary>
        /// Enum.TryParse is case-sensitive in this form, so "ok" fails where "OK" passes; it also
        /// accepts numeric text such as "1".
        /// </summary>
        private static string _errorBadHealthResponseType = "The element healthResponseType must be one of {Error, OK, Standby}";

        // method argument types
        private static string _errorBadReportNumber = "The element reportNumber must be an int";
        /// <summary>
        /// Int32.TryParse allows surrounding whitespace and a sign, but text such as "12.0" or a
        /// value above 2147483647 fails and returns these messages.
        /// </summary>
        private static string _errorBadItemNumber = "The element itemNumber must be an int";
        private static string _errorBadItemCount = "The element itemCount must be an int";
        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any letter case with surrounding
        /// whitespace, but not "1" or "0".
        /// </summary>
        private static string _errorBadActive = "The element active must be a bool";
        private static string _errorBadAcked = "The element acked must be a bool";

        // WCF exception
        private static string _errorWCFException = "WCF Exception: ";

        // Server behaviors
        public static string _errorDiscoveryUnsupported = "Mobile-911 Server version 1 does not support Discovery";
        public static string _errorServerUnreachable = "Mobile-911 Server is unreachable. ";
        #endregion

        #region Public Methods
        public void Stop()
        {
            
        }

        /// <summary>
        /// Produces exactly one reply string per request: a validation message, "OK", or the WCF
        /// prefix plus a failure message. A parse failure is caught in TryParse and becomes a reply
        /// rather than an exception.
        /// </summary>
        public string ProcessRequest(string request)
        {
            // Checked before Trim so that Trim is never called on a null request.
            if (String.IsNullOrEmpty(request))
                return _errorEmpty;

            // Trim runs before the NUL trim, so "<a/> \0" first stays as is, because NUL is not
            // whitespace, then becomes "<a/> ", and XElement.Parse accepts the trailing space.
            request = request.Trim();
            request = request.TrimEnd('\0');

            // Text made only of spaces and NULs ends up empty here: "  \0" trims to "\0" and then
            // to "", giving the empty message instead of a parse error.
            if (String.IsNullOrEmpty(request))
                return _errorEmpty;

            XElement requestXML;
            // The self-closing form "<testServer/>" is accepted like "<testServer></testServer>".
            if (!TryParse(request, out requestXML))
                return _errorParsing;

            string response;

            // For a root without a namespace Name.ToString is the bare local name; a namespaced
            // root renders as {namespace}name and so falls to the default case.
            switch (requestXML.Name.ToString())
            {
                case "eventMessage":
                    {
                        response = ForwardEventMessage(requestXML);
                        break;
                    }
                case "errorResponse":
                    {
                        response = ForwardErrorResponse(requestXML);
                        break;
                    }
                case "healthResponse":
                    {
                        response = ForwardHealthResponse(requestXML);
                        break;
                    }
                case "reportResponse":
                    {
                        response = ForwardReportResponse(requestXML);
                        break;
                    }
                case "requestRefresh":
                    {
                        response = ForwardRequestRefresh();
                        break;
                    }
                case "testServer":
                    {
                        response = TestServer();
                        break;
                    }
                default:
                    {
                        response = _errorUnrecognizedRequest;
                        break;
                    }
            }

            return response;
        }

        /// <summary>
        /// With discovery on, this looks for an endpoint by discovery; otherwise it opens a client
        /// to the primary URI, then to the secondary. The message is discarded, so callers see only
        /// true or false.
        /// </summary>
        public static bool FindEndpoint()
        {
            string errorMsg;
            return PelnoviaService3Helper.FindEndpoint(out errorMsg);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Any exception from XElement.Parse becomes false plus an event log entry holding the full
        /// request text. Parse needs a single root element, so two sibling roots also fail here.
        /// </summary>
        private static bool TryParse(string request, out XElement requestXML)
        {
            try
            {
                requestXML = XElement.Parse(request);
                return true;
            }
            catch (Exception)
            {
                Program.EventLog.WriteEntry("Mobile-911 Bridge Outbound NamedPipeProcessor failed to parse request: " + request, System.Diagnostics.EventLogEntryType.Error);
                requestXML = null;
                return false;
            }
        }

        /// <summary>
        /// Only the first child of each name is read and extra children are ignored. Value is the
        /// element's text, so an empty &lt;body/&gt; forwards an empty string instead of a
        /// missing-element error.
        /// </summary>
        private static string ForwardEventMessage(XElement requestXML)
        {
            string errorMsg;

            XElement element = requestXML.Element("address");
            if (element == null)
                return _errorMissingAddress;

            string address = element.Value;

            element = requestXML.Element("id");
            if (element == null)
                return _errorMissingId;

            string id = element.Value;

            element = requestXML.Element("body");
            if (element == null)
                return _errorMissingBody;

            string body = element.Value;

            element = requestXML.Element("active");
            if (element == null)
                return _errorMissingActive;

            bool active;
            if (!Boolean.TryParse(element.Value, out active))
                return _errorBadActive;

            element = requestXML.Element("acked");
            if (element == null)
                return _errorMissingAcked;

            bool acked;
            if (!Boolean.TryParse(element.Value, out acked))
                return _errorBadAcked;

            // Each later attempt runs only if the one before returned false, and errorMsg keeps
            // the message from the last attempt. Without discovery, First and Second both go to
            // the primary URI and Third goes to the secondary.
            if (!PelnoviaService3Helper.SendEventMessage(address, id, active, acked, body, PelnoviaService3Helper.Attempt.First, out errorMsg))
                if (!PelnoviaService3Helper.SendEventMessage(address, id, active, acked, body, PelnoviaService3Helper.Attempt.Second, out errorMsg))
                    if (!PelnoviaService3Helper.SendEventMessage(address, id, active, acked, body, PelnoviaService3Helper.Attempt.Third, out errorMsg))
                        return _errorWCFException + errorMsg;

            return _success;
        }

        /// <summary>
        /// Unlike the other requests, id is optional here; the helper chooses the call with or
        /// without an id from it.
        /// </summary>
        private static string ForwardErrorResponse(XElement requestXML)
        {
            string errorMsg;

            XElement element = requestXML.Element("address");
            if (element == null)
                return _errorMissingAddress;

            string address = element.Value;

            element = requestXML.Element("description");
            if (element == null)
                return _errorMissingDescription;

            string description = element.Value;

            // Stays null when no id element is present, which the helper treats like an empty id.
            string id = null;
            element = requestXML.Element("id");
            if (element != null)
                id = element.Value;

            element = requestXML.Element("type");
            if (element == null)
                return _errorMissingErrorType;

            Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.errorType type;
            if (!System.Enum.TryParse(element.Value, out type))
                return _errorBadErrorType;

            if (!PelnoviaService3Helper.SendErrorResponse(address, type, description, id, PelnoviaService3Helper.Attempt.First, out errorMsg))
                if (!PelnoviaService3Helper.SendErrorResponse(address, type, description, id, PelnoviaService3Helper.Attempt.Second, out errorMsg))
                    if (!PelnoviaService3Helper.SendErrorResponse(address, type, description, id, PelnoviaService3Helper.Attempt.Third, out errorMsg))
                        return _errorWCFException + errorMsg;

            return _success;
        }

        /// <summary>
        /// Requires address, status and type; status is passed through as free text.
        /// </summary>
        private static string ForwardHealthResponse(XElement requestXML)
        {
            string errorMsg;

            XElement element = requestXML.Element("address");
            if (element == null)
                return _errorMissingAddress;

            string address = element.Value;

            element = requestXML.Element("status");
            if (element == null)
                return _errorMissingStatus;

            string status = element.Value;

            element = requestXML.Element("type");
            if (element == null)
                return _errorMissingHealthResponseType;

            Mobile_911_Bridge_Outbound.PelnoviaServiceReference3.healthResponseType type;
            if (!System.Enum.TryParse(element.Value, out type))
                return _errorBadHealthResponseType;

            if (!PelnoviaService3Helper.SendHealthResponse(address, type, status, PelnoviaService3Helper.Attempt.First, out errorMsg))
                if (!PelnoviaService3Helper.SendHealthResponse(address, type, status, PelnoviaService3Helper.Attempt.Second, out errorMsg))
                    if (!PelnoviaService3Helper.SendHealthResponse(address, type, status, PelnoviaService3Helper.Attempt.Third, out errorMsg))
                        return _errorWCFException + errorMsg;

            return _success;
        }

        /// <summary>
        /// The three numbers are forwarded exactly as parsed, with no range check and no check of
        /// how they relate to each other here.
        /// </summary>
        private static string ForwardReportResponse(XElement requestXML)
        {
            string errorMsg;

            XElement element = requestXML.Element("address");
            if (element == null)
                return _errorMissingAddress;

            string address = element.Value;

            element = requestXML.Element("body");
            if (element == null)
                return _errorMissingBody;

            string body = element.Value;

            element = requestXML.Element("reportNumber");
            if (element == null)
                return _errorMissingReportNumber;

            int reportNumber;
            if (!Int32.TryParse(element.Value, out reportNumber))
                return _errorBadReportNumber;

            element = requestXML.Element("itemNumber");
            if (element == null)
                return _errorMissingItemNumber;

            int itemNumber;
            if (!Int32.TryParse(element.Value, out itemNumber))
                return _errorBadItemNumber;

            element = requestXML.Element("itemCount");
            if (element == null)
                return _errorMissingItemCount;

            int itemCount;
            if (!Int32.TryParse(element.Value, out itemCount))
                return _errorBadItemCount;


            if (!PelnoviaService3Helper.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, PelnoviaService3Helper.Attempt.First, out errorMsg))
                if (!PelnoviaService3Helper.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, PelnoviaService3Helper.Attempt.Second, out errorMsg))
                    if (!PelnoviaService3Helper.SendReportResponse(address, reportNumber, itemNumber, itemCount, body, PelnoviaService3Helper.Attempt.Third, out errorMsg))
                        return _errorWCFException + errorMsg;

            return _success;
        }

        private static string ForwardRequestRefresh()
        {
            string errorMsg;

            // Request refresh and test server take no arguments from the request, so any root with
            // the right name is enough, self-closing or not.
            if (!PelnoviaService3Helper.SendRefreshRequest(PelnoviaService3Helper.Attempt.First, out errorMsg))
                if (!PelnoviaService3Helper.SendRefreshRequest(PelnoviaService3Helper.Attempt.Second, out errorMsg))
                    if (!PelnoviaService3Helper.SendRefreshRequest(PelnoviaService3Helper.Attempt.Third, out errorMsg))
                        return _errorWCFException + errorMsg;

            return _success;
        }

        /// <summary>
        /// Succeeds once a client channel opens to the chosen endpoint; no service operation is
        /// invoked.
        /// </summary>
        private static string TestServer()
        {
            string errorMsg;
             
            if (!PelnoviaService3Helper.TestServer(PelnoviaService3Helper.Attempt.First, out errorMsg))
                if (!PelnoviaService3Helper.TestServer(PelnoviaService3Helper.Attempt.Second, out errorMsg))
                    if (!PelnoviaService3Helper.TestServer(PelnoviaService3Helper.Attempt.Third, out errorMsg))
                        return _errorWCFException + errorMsg;

            return _success;
        }
        #endregion
    }
}
