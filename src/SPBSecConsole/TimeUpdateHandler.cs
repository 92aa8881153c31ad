/*
 * Defines a void callback signature that receives a single string argument.
 */
using System.Security.Cryptography;

namespace SPBSecConsole
{
	public delegate void TimeUpdateHandler(string acesstime);
}
