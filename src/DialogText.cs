using System;

/// <summary>
/// One dialog entry. A struct, so the copy that List.Find returns can have its placeholders filled
/// without changing the stored text.
/// </summary>
[Serializable]
public struct DialogText
{
	public string ID;
	public string text;
	public bool isOk;
	public bool isCancel;
}
