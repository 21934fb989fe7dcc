// Stand-in for a viewLinc server, which cannot be had here. It serves the alarms of a JSON file
// to Basic-authenticated clients and records acknowledgements in that file. The file is read on
// each request, so an edit shows at the next poll.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace Stubs
{
    internal static class ViewLincServer
    {
        public static void Serve(string prefix, string user, string password, string eventsFile)
        {
            string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            JavaScriptSerializer json = new JavaScriptSerializer();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("viewLinc server stand-in listening at " + prefix);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;
                string path = request.Url.AbsolutePath.TrimEnd('/');
                string[] parts = path.Split('/');
                Console.WriteLine(request.HttpMethod + " " + path);

                try
                {
                    if (request.Headers["Authorization"] != expected)
                    {
                        response.StatusCode = 401;
                        response.AddHeader("WWW-Authenticate", "Basic realm=\"viewLinc\"");
                    }
                    else if (request.HttpMethod == "GET" && path.EndsWith("/events"))
                    {
                        byte[] body = File.ReadAllBytes(eventsFile);
                        response.ContentType = "application/json";
                        response.OutputStream.Write(body, 0, body.Length);
                    }
                    else if (request.HttpMethod == "POST" && parts.Length >= 3 && parts[parts.Length - 3] == "events" && parts[parts.Length - 1] == "ack")
                    {
                        string id = Uri.UnescapeDataString(parts[parts.Length - 2]);
                        string form;
                        using (StreamReader reader = new StreamReader(request.InputStream))
                            form = reader.ReadToEnd();
                        var fields = HttpUtility.ParseQueryString(form);

                        List<Dictionary<string, object>> events = json.Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(eventsFile));
                        Dictionary<string, object> item = events.Find(e => e.ContainsKey("id") && Convert.ToString(e["id"]) == id);
                        if (item == null)
                        {
                            response.StatusCode = 404;
                        }
                        else
                        {
                            item["when_ack"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                            item["ack_action_taken"] = fields["ack_action_taken"];
                            item["ack_comments"] = fields["ack_comments"];
                            item["acknowledger_user_id"] = user;
                            File.WriteAllText(eventsFile, json.Serialize(events));
                            Console.WriteLine("acked " + id + ": " + fields["ack_action_taken"] + " / " + fields["ack_comments"]);
                        }
                    }
                    else
                    {
                        response.StatusCode = 404;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                    response.StatusCode = 500;
                }

                response.Close();
            }
        }
    }
}
