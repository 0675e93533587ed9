/*
 * Converts between byte-keyed dictionaries and typed objects: it can create a new instance, fill
 * an existing one, or write one out.
 */
using System.Collections.Generic;

namespace Obravel.Protocol.Mapper
{
    public interface IObjectMapper
    {
        T Get<T>(Dictionary<byte, object> data);

        void SetObjectFromDictionary<T>(Dictionary<byte, object> dictionary, T dto);

        Dictionary<byte, object> ToDictionary<T>(T data);
    }
}
