/*
 * Defines a void callback signature that takes a single SPBObject argument.
 */
using System.Windows.Forms;
namespace SPBSecConsole
{
	public delegate void CreateCertificateHandle(SPBObject item);
}
