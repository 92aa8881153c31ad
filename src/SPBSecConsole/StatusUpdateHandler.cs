/*
 * Defines a void callback taking three strings and then a bool login flag.
 */
using System.Security.Cryptography;

namespace SPBSecConsole
{
	public delegate void StatusUpdateHandler(string hsm, string user, string acesstime, bool bIsLogged);
}
