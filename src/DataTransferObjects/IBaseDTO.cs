/*
 * Contract for objects that can render themselves as a byte-keyed dictionary.
 */
using System.Collections.Generic;

namespace Obravel.Protocol.DataTransferObjects
{
    public interface IBaseDTO
    {
        Dictionary<byte, object> ToDictionary();
    }
}
