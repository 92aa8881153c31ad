using System;

namespace SPBSecConsole
{
    /// <summary>
    /// Carries the failing function name and error code with the text, for reporting network
    /// failures.
    /// </summary>
    public class SPBSecNetworkException : Exception
    {
        int _errorCode;
        string _functionName;
        string _message;

        public SPBSecNetworkException(int errorCode, string functionName, string message)
        {
            _errorCode = errorCode;
            _functionName = functionName;
            _message = message;
        }

        public int ErrorCode { get => _errorCode; }
        public string Function { get => _functionName; }
        /// <summary>
        /// Message is overridden because the base constructor gets no text, so the base message
        /// would otherwise be the default.
        /// </summary>
        public override string Message { get => _message; }

    }

    /// <summary>
    /// Carries the failing function name and error code with the text, for reporting errors of
    /// the module and of the console itself; Complement adds detail shown on a second line.
    /// </summary>
    public class SPBSecConsoleException : Exception
    {
        int _errorCode;
        string _functionName;
        string _message;

        public SPBSecConsoleException(int errorCode, string functionName, string message)
        {
            _errorCode = errorCode;
            _functionName = functionName;
            _message = message;
        }

        public int ErrorCode { get => _errorCode; }
        public string Function { get => _functionName; }
        public override string Message { get => _message; }
        public string Complement { get; set; }

    }

    /// <summary>
    /// Has no data; only its type signals a reconnect.
    /// </summary>
    class SPBSecReconnect : Exception
    {
        public SPBSecReconnect() : base()
        {
        }

    }
}
