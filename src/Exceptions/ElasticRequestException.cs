/*
 * Exception that carries a message; the message is passed to base, so Exception.Message returns
 * it.
 */
using System;

namespace ValmeDex.ElasticSearch.NEST.Exceptions
{
    public class ElasticRequestException : Exception
    {
        private string Message { get; set; }

        public ElasticRequestException(string message) : base(message)
        {
            Message = message;
        }
    }
}
