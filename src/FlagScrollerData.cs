/// <summary>
/// Holds the country code and name for one flag entry.
/// </summary>
public class FlagScrollerData 
{
	public string countryCode;
	public string countryName;
}
