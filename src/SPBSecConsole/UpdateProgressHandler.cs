/*
 * Defines a void callback signature that receives one integer progress value.
 */
using System.Security.Cryptography;
namespace SPBSecConsole
{
	public delegate void UpdateProgressHandler(int progress);
}
