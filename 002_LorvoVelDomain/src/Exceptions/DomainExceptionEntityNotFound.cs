/*
 * Domain exception for a missing entity. For id "42" the message is "Not found with ID 42", or
 * "Owner not found with ID 42" when entityName is "Owner".
 */
namespace LorvoVel.Domain.Exceptions
{
    public class DomainExceptionEntityNotFound : DomainException
    {
        public DomainExceptionEntityNotFound(string id) : base("Not found with ID " + id)
        {
        }
        public DomainExceptionEntityNotFound(string entityName, string id) : base(entityName + " not found with ID " + id)
        {
        }
    }
}
