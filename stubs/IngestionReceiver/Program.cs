// Stand-in for the Application Insights ingestion service, which can't be reached from here: a small
// receiver on 127.0.0.1 that prints each item the SDK posts to it and answers with the counts that it
// received and accepted. Any other request, such as a live metrics ping, gets 200 and nothing more.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace IngestionReceiver
{
    class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5170;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Ingestion receiver listening on http://127.0.0.1:{port}/");

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                byte[] answer = Array.Empty<byte>();

                // The SDK posts its items to .../track, gzip-compressed, one JSON item a line.
                if (request.HttpMethod == "POST" && request.Url.AbsolutePath.EndsWith("/track"))
                {
                    Stream body = request.Headers["Content-Encoding"] == "gzip"
                        ? new GZipStream(request.InputStream, CompressionMode.Decompress)
                        : request.InputStream;
                    string[] items = new StreamReader(body).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
                    foreach (string item in items)
                    {
                        Console.WriteLine(item);
                    }
                    answer = Encoding.UTF8.GetBytes($"{{\"itemsReceived\":{items.Length},\"itemsAccepted\":{items.Length},\"errors\":[]}}");
                    context.Response.ContentType = "application/json";
                }

                context.Response.StatusCode = 200;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
