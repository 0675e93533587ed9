/*
 * Marker contract for responses, declaring no members of its own.
 */
namespace Obravel.Protocol.RequestAndResponse
{
    public interface IBaseResponse
    {
    }
}
