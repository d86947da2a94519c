// Stand-in for the two geo lookups CountryDetection makes (plain, not the real services): a small HTTP proxy on
// 127.0.0.1 that answers every request itself. The game reaches it through .NET's standard proxy setting
// (HTTP_PROXY=http://127.0.0.1:PORT), so the request line holds the code's own URL:
//   .../countrycode?lat=..&lng=..  (geonames)   -> the plain two-letter code of the table's country whose centre is
//                                                  nearest to the coordinates
//   .../json.gp                    (geoplugin)  -> JSON text with "geoplugin_latitude", "..._longitude" and
//                                                  "..._countryCode" of the service's own country (set at its start)
// Anything else (or coordinates that do not parse) gets 404.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;

public class GeoService
{
	// code -> centre latitude, centre longitude
	static readonly Dictionary<string, (float lat, float lng)> countries = new Dictionary<string, (float, float)>
	{
		{ "DE", (51.17f, 10.45f) }, { "FR", (46.23f, 2.21f) }, { "GB", (55.38f, -3.44f) }, { "IT", (41.87f, 12.57f) },
		{ "ES", (40.46f, -3.75f) }, { "US", (37.09f, -95.71f) }, { "BR", (-14.24f, -51.93f) }, { "JP", (36.2f, 138.25f) },
		{ "AU", (-25.27f, 133.78f) },
	};

	public readonly string country;
	readonly (float lat, float lng) info;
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
			catch (InvalidOperationException) { return; } // stopped while the last client was served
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
		{
			NameValueCollection query = HttpUtility.ParseQueryString(target.Substring(path.Length));
			double lat, lng;
			if (!double.TryParse(query["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
				|| !double.TryParse(query["lng"], NumberStyles.Float, CultureInfo.InvariantCulture, out lng)) return null;
			return countries.OrderByDescending(c => Cos(lat, lng, c.Value.lat, c.Value.lng)).First().Key + "\r\n";
		}
		// CountryDetection reads the text after each key up to the next comma: the code comes last.
		if (path.EndsWith("/json.gp"))
			return string.Format(CultureInfo.InvariantCulture,
				"{{\"geoplugin_latitude\":\"{0}\",\"geoplugin_longitude\":\"{1}\",\"geoplugin_countryCode\":\"{2}\"}}",
				info.lat, info.lng, country);
		return null;
	}

	// The cosine of the angle between two places on the globe: the largest is the nearest.
	static double Cos(double lat1, double lng1, double lat2, double lng2)
	{
		double r = Math.PI / 180;
		return Math.Sin(lat1 * r) * Math.Sin(lat2 * r) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Cos((lng1 - lng2) * r);
	}
}
