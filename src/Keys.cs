/// <summary>
/// Encrypted keys, read through Crypto.Decrypt. This is a placeholder, not a real key.
/// </summary>
public static class Keys
{
	public static string secretKey = "aOKutjS1MiY2PCuu/Hdo29Zl+99kEfk08ciYhZUe+vk=";
}
