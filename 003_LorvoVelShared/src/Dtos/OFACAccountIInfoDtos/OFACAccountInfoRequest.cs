/*
 * Request whose keys come through the constructor, plus optional account and department ids.
 */
namespace LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

public class OFACAccountInfoRequest(int[] keys)
{
    public int[] Keys { get; set; } = keys;
    public int? AccountId { get; set; }
    public int? DepartmentId { get; set; }
}
