// Object downloads of stubs/Server, for the OSS replacement and the resources' links: GET /<bucket>/<key>
// answers the bytes of the file objects/<bucket>/<key> beside the server, or 404 when there is none.
using System;
using System.IO;
using WebSocketSharp.Server;

namespace Server
{
    class Objects
    {
        private readonly string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "objects")) + Path.DirectorySeparatorChar;

        /// <summary>The reply (a string or bytes) to a request of this area, or null when the path is not one of its own.</summary>
        public object Answer(string path, string body, HttpRequestEventArgs e)
        {
            if (e.Request.HttpMethod != "GET")
                return null;
            string file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path).TrimStart('/')));
            // A document's preview asked with info=1 (the ppt thumbnail) is the picture beside it, named like it with .png.
            if (e.Request.QueryString["info"] == "1")
                file = Path.ChangeExtension(file, ".png");
            // Only files under objects/ are served.
            if (!file.StartsWith(root) || !File.Exists(file))
                return null;
            e.Response.ContentType = "application/octet-stream";
            return File.ReadAllBytes(file);
        }
    }
}
