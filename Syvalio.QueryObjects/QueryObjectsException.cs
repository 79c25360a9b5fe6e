/*
 * The exception this library throws for mapping and session errors, such as a class without
 * ActiveRecordAttribute or a session in the wrong state.
 */
using System;

namespace Syvalio.QueryObjects
{

    public class QueryObjectsException : Exception
    {
        public QueryObjectsException()
            : base()
        {
        }

        public QueryObjectsException(string message)
            : base(message)
        {
        }

        public QueryObjectsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
