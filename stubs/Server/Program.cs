// Replacement server, for running and testing the client here (the real services can't be had):
// on 127.0.0.1:<port> it answers what the client code sends, from data.json beside it and from
// in-memory state. Each area of the API sits in its own file and class: Cloud (the notes cloud and
// the recognition stand-in), Classroom (the classroom API) and Objects (object downloads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using WebSocketSharp.Server;

namespace Server
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // 8090 is the port FendaRio's shipped config.ini points at.
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Start(port);
            Console.WriteLine("listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts the server on 127.0.0.1:port; Stop() on the result ends it.</summary>
        public static HttpServer Start(int port)
        {
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            HttpServer server = new HttpServer(IPAddress.Loopback, port);
            List<Func<string, string, HttpRequestEventArgs, object>> areas = new List<Func<string, string, HttpRequestEventArgs, object>>
            {
                new Cloud(data, server).Answer,
                new Classroom(data).Answer,
                new Objects().Answer,
            };
            EventHandler<HttpRequestEventArgs> handle = (sender, e) =>
            {
                string body;
                using (StreamReader reader = new StreamReader(e.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string path = e.Request.Url.AbsolutePath;
                object reply = null;
                try
                {
                    foreach (var area in areas)
                        if ((reply = area(path, body, e)) != null)
                            break;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(path + ": " + ex);
                    e.Response.StatusCode = 500;
                    reply = "";
                }
                if (reply == null)
                {
                    e.Response.StatusCode = 404;
                    reply = "";
                }
                // Each answer closes its connection, so no client reuses one the server has dropped.
                e.Response.KeepAlive = false;
                if (e.Response.ContentType == null)
                    e.Response.ContentType = "application/json; charset=utf-8";
                byte[] bytes = reply as byte[] ?? Encoding.UTF8.GetBytes((string)reply);
                e.Response.ContentLength64 = bytes.Length;
                e.Response.OutputStream.Write(bytes, 0, bytes.Length);
                e.Response.Close();
            };
            server.OnGet += handle;
            server.OnPost += handle;
            server.Start();
            return server;
        }

        /// <summary>Reads an application/x-www-form-urlencoded body as the client writes it: split on '&' and the first '='.</summary>
        public static Dictionary<string, string> Form(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                    form[pair.Substring(0, i)] = pair.Substring(i + 1);
            }
            return form;
        }
    }
}
