// Stand-in for the HSM and its client library: it keeps the device's state in a local folder
// (see Store.cs) so that the console can run and be tested without the hardware.
using System;

namespace Dinamo.Hsm
{
    /// <summary>
    /// Error raised by every client call. Positive codes are errors reported by the HSM (5004: object
    /// not found); negative codes are connection errors (-1: not connected).
    /// </summary>
    public class DinamoException : Exception
    {
        private readonly string message;

        public DinamoException(int errorCode, string function, string message) : base(message)
        {
            ErrorCode = errorCode;
            Function = function;
            this.message = message;
        }

        public int ErrorCode { get; }
        public string Function { get; }
        public override string Message { get { return message; } }
    }
}
