/*
 * Defines a void callback taking a DateTime and a bool export flag.
 */
using System;
using System.Windows.Forms;
namespace SPBSecConsole
{
	public delegate void PurgeCertificatesHandle(DateTime expire, bool flagExport);
}
