// Stand-in for the web server behind the feed URL, which this machine cannot reach. Listens on the
// 127.0.0.1 port given to it and answers each GET, sent to it as to an HTTP proxy, with the file at
// that path under the current folder (text/xml), or 404.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();

while (true)
{
    // A client that leaves before the answer is written is passed over.
    try
    {
        using TcpClient client = listener.AcceptTcpClient();
        using NetworkStream stream = client.GetStream();
        StreamReader reader = new StreamReader(stream);

        // Request line: GET http://host/path HTTP/1.1; the headers after it are not needed.
        string[] request = (reader.ReadLine() ?? "").Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine()))
        {
        }

        string path = request.Length > 1 ? new Uri(new Uri("http://localhost"), request[1]).AbsolutePath.TrimStart('/') : "";
        bool found = File.Exists(path);
        byte[] body = found ? File.ReadAllBytes(path) : new byte[0];
        string status = found ? "200 OK" : "404 Not Found";

        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
        stream.Write(head);
        stream.Write(body);
    }
    catch (IOException)
    {
    }
}
