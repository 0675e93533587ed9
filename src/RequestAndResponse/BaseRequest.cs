/*
 * A request base on BaseDTO that reports every request as valid: IsValid is always true and
 * GetErrorMessage returns null.
 */
using Obravel.Error;
using Obravel.Extentions;
using Obravel.LocalizedText;
using Obravel.Protocol.Base.DataTransferObjects;
using Obravel.Protocol.RequestAndResponse;

namespace Obravel.Protocol.Base.RequestAndResponse
{
    public abstract class BaseRequest : BaseDTO, IBaseRequest
    {
        public bool IsValid { get { return true; } }

        public string GetErrorMessage()
        {
            return null;
        }
    }
}
