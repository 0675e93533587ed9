/*
 * Contract for requests that report whether they are valid, with an error message.
 */
namespace Obravel.Protocol.RequestAndResponse
{
    public interface IBaseRequest
    {
        bool IsValid { get; }

        string GetErrorMessage();
    }
}
