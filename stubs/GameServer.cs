// Stand-in for the game's server: a local HttpListener on 127.0.0.1 that answers every request
// (any method, any path) with 200 and {"status":"ok"}, printing one line per request.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class GameServer {
	private static readonly object gate = new object();
	private static readonly byte[] body = Encoding.UTF8.GetBytes("{\"status\":\"ok\"}");
	private static HttpListener listener;
	private static string address;

	// Starts the server once and answers its base address, e.g. "http://127.0.0.1:PORT/".
	public static string Start() {
		lock (gate) {
			if (listener != null) {
				return address;
			}
			for (int attempt = 0; ; attempt++) {
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				string prefix = "http://127.0.0.1:" + port + "/";
				HttpListener l = new HttpListener();
				l.Prefixes.Add(prefix);
				try {
					l.Start();
				} catch (Exception e) when (e is HttpListenerException || e is SocketException) {
					// The port was taken between the probe and the start; try another.
					l.Close();
					if (attempt >= 4) {
						throw;
					}
					continue;
				}
				listener = l;
				address = prefix;
				Thread loop = new Thread(() => Serve(l));
				loop.IsBackground = true;
				loop.Name = "GameServer";
				loop.Start();
				return address;
			}
		}
	}

	public static void Stop() {
		lock (gate) {
			if (listener != null) {
				listener.Close();
				listener = null;
				address = null;
			}
		}
	}

	private static void Serve(HttpListener l) {
		while (true) {
			HttpListenerContext context;
			try {
				context = l.GetContext();
			} catch (Exception) {
				return; // stopped
			}
			Task.Run(() => Answer(context));
		}
	}

	private static void Answer(HttpListenerContext context) {
		try {
			Console.WriteLine("GameServer: " + context.Request.HttpMethod + " " + context.Request.RawUrl);
			context.Request.InputStream.CopyTo(Stream.Null);
			context.Response.StatusCode = 200;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		} catch (Exception) {
			// The client went away; nothing to answer.
		}
	}
}
