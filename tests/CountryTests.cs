// Issue 8: country detection (explicit code, saved code, device location, IP lookup) through the stand-in geo
// service, and a flag picked from the flag list.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CloudOnce;
using UnityEngine;
using Xunit;

public class CountryTests : GameRun, IDisposable
{
	readonly IWebProxy systemProxy = WebRequest.DefaultWebProxy;
	readonly CultureInfo culture = CultureInfo.CurrentCulture;
	GeoService service;

	// The code's own URLs reach the stand-in service through the proxy; with no service the proxy port is closed.
	void Geo(string country)
	{
		int port;
		if (country != null) { service = new GeoService(country); service.Start(0); port = service.port; }
		else { var closed = new TcpListener(IPAddress.Loopback, 0); closed.Start(); port = ((IPEndPoint)closed.LocalEndpoint).Port; closed.Stop(); }
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
	}

	static string Detected() =>
		string.Join(" ", new[] { "countryCode", "countryName", "continentName", "lat", "lng" }.Select(f => Run("CountryDetection." + f)));

	[Fact]
	public void IpLookupGivesTheServicesCountry()
	{
		Geo("DE");
		Start();
		Assert.Equal("DE Germany Europe 51.17 10.45", Detected());
		Assert.Equal("DE", Run("MenuManager.flagMain.sprite"));
		Assert.Equal("DE", PlayerPrefs.GetString("CountryCode"));
	}

	// The location lookup answers from the coordinates, not with the service's own (IP) country; a phone that writes a
	// decimal comma still sends them in the web's number format.
	[Fact]
	public void DeviceLocationIsLookedUpFirst()
	{
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Environment.SetEnvironmentVariable("GAME_DEVICE_LOCATION", "35.68,139.69");
		Geo("DE");
		Start();
		Assert.Equal("JP Japan Asia 35.68 139.69", Detected());
	}

	[Fact]
	public void WithoutTheServiceBothLookupsEndInXX()
	{
		Environment.SetEnvironmentVariable("GAME_DEVICE_LOCATION", "35.68,139.69");
		Geo(null);
		Start();
		Assert.Equal("XX", Run("CountryDetection.countryCode"));
		Assert.Equal("Could not determine Location", Run("CountryDetection.statusMessage"));
		Assert.Equal("False True", Run("CountryDetection.success") + " " + Run("CountryDetection.done"));
		Assert.False(PlayerPrefs.HasKey("CountryCode"));
	}

	[Fact]
	public void ExplicitUKIsGreatBritain()
	{
		Geo(null);
		Start();
		Run("CountryDetection.Locate UK");
		Assert.Equal("GB United Kingdom Europe 55.38 -3.44", Detected());
	}

	[Fact]
	public void FlagPickedFromTheListIsKeptAfterRestart()
	{
		Geo("DE");
		Start();
		Click("Btn_Flag", "United Kingdom");
		Assert.Equal("GB GB", Run("MenuManager.flagMain.sprite") + " " + Run("MenuManager.flagProfile.sprite"));
		Assert.Equal("GB", CloudVariables.countryCode);
		Assert.Null(GameObject.Find("FlagSelectionPanel"));

		Restart();
		Assert.Equal("GB United Kingdom Europe", string.Join(" ", Detected().Split(' ').Take(4)));
		Assert.Equal("GB", Run("MenuManager.flagMain.sprite"));
	}

	public new void Dispose()
	{
		service?.Stop();
		WebRequest.DefaultWebProxy = systemProxy;
		CultureInfo.CurrentCulture = culture;
		Environment.SetEnvironmentVariable("GAME_DEVICE_LOCATION", null);
		base.Dispose();
	}
}
