// Stand-in for the two geo lookups CountryDetection makes (plain, not the real services): a small HTTP proxy on
// 127.0.0.1 that answers every request itself, for one country chosen by a setting. The game reaches it through
// .NET's standard proxy setting (HTTP_PROXY=http://127.0.0.1:PORT), so the request line holds the code's own URL:
//   .../countrycode?lat=..&lng=..  (geonames)   -> the plain two-letter code
//   .../json.gp                    (geoplugin)  -> JSON text with "geoplugin_countryCode", "..._latitude", "..._longitude"
// Anything else gets 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GeoService
{
	// code -> name, centre latitude, centre longitude
	static readonly Dictionary<string, (string name, float lat, float lng)> countries = new Dictionary<string, (string, float, float)>
	{
		{ "DE", ("Germany", 51.17f, 10.45f) }, { "FR", ("France", 46.23f, 2.21f) }, { "GB", ("United Kingdom", 55.38f, -3.44f) },
		{ "IT", ("Italy", 41.87f, 12.57f) }, { "ES", ("Spain", 40.46f, -3.75f) }, { "US", ("United States", 37.09f, -95.71f) },
		{ "BR", ("Brazil", -14.24f, -51.93f) }, { "JP", ("Japan", 36.2f, 138.25f) }, { "AU", ("Australia", -25.27f, 133.78f) },
	};

	public readonly string country;
	readonly (string name, float lat, float lng) info;
	TcpListener listener;
	Thread thread;

	public GeoService(string country) { this.country = country; info = countries[country]; }

	public int port => ((IPEndPoint)listener.LocalEndpoint).Port;

	// Port 0 takes a free one.
	public void Start(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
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
		while (true)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (SocketException) { return; }
			catch (ObjectDisposedException) { return; }
			using (client)
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string requestLine = reader.ReadLine() ?? string.Empty;
				while (!string.IsNullOrEmpty(reader.ReadLine())) { }
				string[] parts = requestLine.Split(' ');
				string target = parts.Length > 1 ? parts[1] : string.Empty;
				string body = Answer(target);
				Console.WriteLine("geo: " + requestLine + " -> " + (body?.Trim() ?? "404"));
				byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
				string head = (body != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
					"\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
				stream.Write(Encoding.ASCII.GetBytes(head));
				stream.Write(bytes);
			}
		}
	}

	string Answer(string target)
	{
		string path = target.Split('?')[0];
		if (path.EndsWith("/countrycode"))
			return country + "\r\n";
		if (path.EndsWith("/json.gp"))
			return string.Format(CultureInfo.InvariantCulture,
				"{{\"geoplugin_request\":\"127.0.0.1\",\"geoplugin_status\":200,\"geoplugin_countryCode\":\"{0}\"," +
				"\"geoplugin_countryName\":\"{1}\",\"geoplugin_latitude\":\"{2}\",\"geoplugin_longitude\":\"{3}\",\"geoplugin_currencyCode\":\"\"}}",
				country, info.name, info.lat, info.lng);
		return null;
	}
}
