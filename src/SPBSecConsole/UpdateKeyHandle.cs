using System;
namespace SPBSecConsole
{
	/// <summary>
	/// Raised with the ISPB, domain and full id of the key that has just been generated.
	/// </summary>
	public delegate void UpdateKeyHandle(String ispb, String domain, String keyName);
}
