/*
 * An empty response base; equality, hashing and dictionary mapping all come from BaseDTO.
 */
using Obravel.Error;
using Obravel.LocalizedText;
using Obravel.Protocol.Base.DataTransferObjects;
using Obravel.Protocol.RequestAndResponse;

namespace Obravel.Protocol.Base.RequestAndResponse
{
    public abstract class BaseResponse : BaseDTO, IBaseResponse
    {
    }
}
