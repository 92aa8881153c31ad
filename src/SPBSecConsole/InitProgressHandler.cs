/*
 * Defines a parameterless void callback signature, so handlers receive no data.
 */
using System.Security.Cryptography;

namespace SPBSecConsole
{
	public delegate void InitProgressHandler();
}
