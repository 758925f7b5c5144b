/*
 * Base exception for domain rule failures, with an optional message that is passed on to
 * Exception.
 */
namespace LorvoVel.Domain.Exceptions
{
    public class DomainException : Exception
    {
        public DomainException()
        {
        }

        public DomainException(string exception) : base(exception)
        {
        }
    }
}
