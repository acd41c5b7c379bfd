/*
 * An exception that holds the code of a failed command and its response status. Both are set in
 * the constructor and cannot be changed from outside.
 */
using System;

namespace Networking
{
    public class CommandResponseException : Exception
    {
        public CommandsCodes CommandCode { get; private set; }
        public ResponseStatus ResponseStatus { get; private set; }

        public CommandResponseException(CommandsCodes commandCode, ResponseStatus code)
        {
            CommandCode = commandCode;
            ResponseStatus = code;
        }
    }
}
