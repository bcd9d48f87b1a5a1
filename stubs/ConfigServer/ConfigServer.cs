// Stand-in for the game's config server: answers HTTP GETs on 127.0.0.1 (plain paths, or absolute URIs as a proxy
// receives them) with the JSON file of the requested name from its own folder; 404 for any other file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class ConfigServer
{
	public const int DefaultPort = 8087;

	readonly TcpListener listener;
	readonly string folder;
	Thread thread;

	public ConfigServer(int port = DefaultPort, string folder = null)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		this.folder = folder ?? AppDomain.CurrentDomain.BaseDirectory;
	}

	public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

	public void Start()
	{
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true };
		thread.Start();
	}

	public void Stop()
	{
		listener.Stop();
		thread.Join();
	}

	void Serve()
	{
		try
		{
			while (true)
			{
				using (var client = listener.AcceptTcpClient())
				{
					try
					{
						Answer(client.GetStream());
					}
					catch (IOException)
					{
						// The client went away before the answer.
					}
				}
			}
		}
		catch (SocketException)
		{
			// Stop() closed the listener.
		}
	}

	void Answer(NetworkStream stream)
	{
		var reader = new StreamReader(stream, Encoding.ASCII);
		string request = reader.ReadLine();
		if (request == null)
		{
			return; // a connection that only checks the server is up
		}
		while (!string.IsNullOrEmpty(reader.ReadLine()))
		{
		}

		string[] parts = request.Split(' ');
		string name = parts.Length > 1 ? Path.GetFileName(parts[1].Split('?')[0]) : "";
		string file = Path.Combine(folder, name);
		bool found = parts[0] == "GET" && name.EndsWith(".json") && File.Exists(file);
		Console.WriteLine("ConfigServer: " + request + " -> " + (found ? "200" : "404"));

		byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found\n");
		string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\n"
			+ "Content-Type: " + (found ? "application/json" : "text/plain") + "\r\n"
			+ "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
		byte[] headBytes = Encoding.ASCII.GetBytes(head);
		stream.Write(headBytes, 0, headBytes.Length);
		stream.Write(body, 0, body.Length);
	}

	public static void Main(string[] args)
	{
		var server = new ConfigServer(args.Length > 0 ? int.Parse(args[0]) : DefaultPort);
		server.Start();
		Console.WriteLine("ConfigServer: listening on 127.0.0.1:" + server.Port + ", serving " + server.folder);
		Thread.Sleep(Timeout.Infinite);
	}
}
