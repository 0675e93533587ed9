/*
 * Gives DTOs value semantics over their DataMemberAttribute properties. ToDictionary hands the
 * object to CustomObjectMapper.Mapper, while Equals and GetHashCode both walk the properties that
 * TypeExt.GetCachedProperties returns, so the two stay consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obravel.Extentions;
using Obravel.Protocol.Mapper;
using Obravel.Protocol.DataTransferObjects;
using System.Runtime.Serialization;

namespace Obravel.Protocol.Base.DataTransferObjects
{
    public class BaseDTO: IBaseDTO
    {
        public Dictionary<byte,object> ToDictionary()
        {
            return CustomObjectMapper.Mapper.ToDictionary(this);
        }

        public override bool Equals(object obj)
        {
            BaseDTO data = obj as BaseDTO;
            if (data == null)
            {
                return false;
            }

            return Equals(data);
        }

        protected bool Equals(BaseDTO data)
        {
            // Objects of different runtime types never compare equal, even when one derives from
            // the other and every shared value matches.
            if (GetType() != data.GetType())
            {
                return false;
            }
            foreach (var property in TypeExt.GetCachedProperties<DataMemberAttribute>(data.GetType()))
            {
                if(!object.Equals(property.GetValue(this), property.GetValue(data)))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            int result = 0;
            foreach (var property in TypeExt.GetCachedProperties<DataMemberAttribute>(this.GetType()))
            {
                object value = property.GetValue(this);
                // Values are combined by XOR, with null counting as 0; for example, int values 5
                // and 3 give 5 ^ 3 = 6.
                result ^= value == null ? 0 : value.GetHashCode();
            }

            return result;
        }
    }
}
