// A stand-in for the game's update site: an HTTP server on 127.0.0.1 that answers a GET for
// /tht/version.html, as a proxy would be asked (http_proxy=http://127.0.0.1:PORT), with its page.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class UpdateSite : IDisposable
{
	readonly TcpListener m_Listener;
	readonly string m_Page;

	public UpdateSite(int port, string page)
	{
		m_Page = page;
		m_Listener = new TcpListener(IPAddress.Loopback, port);
		m_Listener.Start();
		var thread = new Thread(Serve);
		thread.IsBackground = true;
		thread.Start();
	}

	public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

	void Serve()
	{
		try
		{
			while (true)
			{
				using (TcpClient client = m_Listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					var reader = new StreamReader(stream, Encoding.ASCII);
					string request = reader.ReadLine() ?? string.Empty;
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }
					string[] words = request.Split(' ');
					bool found = words.Length > 1 && words[0] == "GET" && words[1].EndsWith("/tht/version.html");
					byte[] body = Encoding.UTF8.GetBytes(found ? m_Page : "Not Found");
					byte[] head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
						"\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
				}
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	public void Dispose() { m_Listener.Stop(); }

	// dotnet run --project stubs/updates -- [PORT] [PAGE]
	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		string page = File.ReadAllText(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.html"));
		using (var site = new UpdateSite(port, page))
		{
			Console.WriteLine("Update site on 127.0.0.1:" + site.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
