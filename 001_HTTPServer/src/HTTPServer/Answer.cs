/*
 * Holds one parsed server reply: the error code, the decoded data, the raw JSON, the error text
 * and the server stack trace. CheckError turns any error other than None into Answer.Exception.
 * The text of that exception combines the error name and its integer value with the server
 * message, the server trace and the client stack trace.
 */
using System;
using System.Collections;

namespace HTTPServer
{
    public class Answer
    {
        public class Exception : System.Exception
        {
            public Exception(Error type, string msg) : base(msg)
            {
                Type = type;
            }

            public override string ToString()
            {
                return Type + "(" + ((int)Type) + "):\n" + Message + "\nClientStackTrace:\n" + base.StackTrace;
            }

            public Error Type { get; set; }
        }

        public Error m_error;
        public IDictionary m_data;
        public string m_json;
        public string m_errorText;
        public string m_stackTrace;

        public Answer()
        { }

        public void CheckError()
        {
            if (!m_error.IsNone())
            {
                throw new Answer.Exception(m_error, m_errorText + "\nServerStackTrace:\n" + m_stackTrace);
            }
        }
    }
}
