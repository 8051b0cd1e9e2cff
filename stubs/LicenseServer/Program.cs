// Stand-in for the license server, which cannot be had here. It refuses every request: 403
// Forbidden, and one line "refused <first post field>" on stdout.
using System;
using System.IO;
using System.Net;

internal static class Program
{
    private static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("listening " + args[0]);
        Console.Out.Flush();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string body;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                body = reader.ReadToEnd();
            }
            string field = body.Split('&')[0].Split('=')[0];
            Console.WriteLine("refused " + Uri.UnescapeDataString(field));
            Console.Out.Flush();
            context.Response.StatusCode = 403;
            context.Response.Close();
        }
    }
}
