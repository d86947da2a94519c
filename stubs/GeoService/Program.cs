// The stand-in geo service as a console program (plain, see GeoService.cs). Settings: GEO_COUNTRY (the IP lookup's
// country, default DE, one of the codes in GeoService's table; the location lookup answers from the coordinates),
// GEO_PORT (default 8089). It serves on 127.0.0.1 until stopped (Ctrl+C).
using System;
using System.Threading;

GeoService service = new GeoService(Environment.GetEnvironmentVariable("GEO_COUNTRY") ?? "DE");
service.Start(int.Parse(Environment.GetEnvironmentVariable("GEO_PORT") ?? "8089"));
Console.WriteLine("geo service: " + service.country + " on http://127.0.0.1:" + service.port + " (use it as HTTP_PROXY)");
Thread.Sleep(Timeout.Infinite);
