/*
 * Defines a void callback signature that takes a single RSAKey argument.
 */
using System.Windows.Forms;
namespace SPBSecConsole
{
	public delegate void CreateKeyHandle(RSAKey item);
}
