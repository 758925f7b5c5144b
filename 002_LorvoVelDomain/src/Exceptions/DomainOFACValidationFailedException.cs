/*
 * Domain exception that carries the OFAC account info result that failed validation. It sets no
 * message of its own.
 */
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

namespace LorvoVel.Domain.Exceptions
{
    public class DomainOFACValidationFailedException : DomainException
    {
        public DomainOFACValidationFailedException(OFACAccountInfoOutDto ofacAccountInfo) => OFACAccountInfo = ofacAccountInfo;
        public OFACAccountInfoOutDto OFACAccountInfo { get; }
    }
}
