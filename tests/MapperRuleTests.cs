/*
 * Tests the finer conversion rules of the shared mapper. WireDTO covers numeric, array and list
 * conversions plus one required member. DerivedWireDTO covers inheritance, and SameCodesDTO gives
 * two properties one code. Read stamps the required code 6 into the caller's dictionary before
 * mapping, so other tests start from otherwise valid input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obravel.Protocol.Base.DataTransferObjects;
using Obravel.Protocol.Mapper;
using Xunit;

namespace Obravel.Protocol.Tests
{
    public class WireDTO : BaseDTO
    {
        [DataMember(Name = "1")]
        public int Count { get; set; }

        [DataMember(Name = "2")]
        public short[] Offsets { get; set; }

        [DataMember(Name = "3")]
        public int? Rounded { get; set; }

        [DataMember(Name = "4")]
        public List<long> Ids { get; set; }

        [DataMember(Name = "5")]
        public List<Dictionary<byte, object>> Items { get; set; }

        /// <summary>
        /// IsRequired makes code 6 mandatory on reading, and an input without it throws.
        /// </summary>
        [DataMember(Name = "6", IsRequired = true)]
        public string Key { get; set; }
    }

    public class DerivedWireDTO : WireDTO
    {
        [DataMember(Name = "7")]
        public string Extra { get; set; }
    }

    public class SameCodesDTO : BaseDTO
    {
        [DataMember(Name = "1")]
        public int First { get; set; }

        /// <summary>
        /// Second reuses code 1 from First, so writing this DTO is expected to throw
        /// ArgumentException.
        /// </summary>
        [DataMember(Name = "1")]
        public int Second { get; set; }
    }

    public class MapperRuleTests
    {
        private static WireDTO Read(Dictionary<byte, object> data)
        {
            // This mutates the dictionary the caller passed in, adding or overwriting key 6.
            data[6] = "key";
            return CustomObjectMapper.Mapper.Get<WireDTO>(data);
        }

        [Fact]
        public void FloatsTruncateIntoIntegersButRoundIntoNullables()
        {
            WireDTO dto = Read(new Dictionary<byte, object>
            {
                { 1, 2.9f },
                { 2, new object[] { -3.2f, 2.9f } },
                { 3, 2.7f }
            });

            // Converting 2.9f into an int gives 2 by truncation, -3.2f and 2.9f into shorts give
            // -3 and 2, but 2.7f into an int? gives 3 by rounding.
            Assert.Equal(2, dto.Count);
            Assert.Equal(new short[] { -3, 2 }, dto.Offsets);
            Assert.Equal(3, dto.Rounded);
        }

        [Fact]
        public void ObjectArraysAndArrayListsFillTypedLists()
        {
            var item = new Dictionary<byte, object> { { 1, "a" } };
            WireDTO dto = Read(new Dictionary<byte, object>
            {
                { 4, new ArrayList { "5", 6L, 7.0f } },
                { 5, new object[] { item } }
            });

            // Mixed elements each become long: "5" gives 5, 6L gives 6, and 7.0f gives 7.
            Assert.Equal(new List<long> { 5, 6, 7 }, dto.Ids);
            // Dictionary elements are placed into the list as the very same instance, not copied.
            Assert.Same(item, Assert.Single(dto.Items));
        }

        [Fact]
        public void MissingRequiredMemberThrowsAndAbsentOptionalKeyKeepsValue()
        {
            // An empty input lacks required code 6, and the message begins with that code.
            var error = Assert.Throws<Exception>(() => CustomObjectMapper.Mapper.Get<WireDTO>(new Dictionary<byte, object>()));
            Assert.StartsWith("Not optional value not found! Code = 6", error.Message);

            var dto = new WireDTO { Count = 9 };
            CustomObjectMapper.Mapper.SetObjectFromDictionary(new Dictionary<byte, object> { { 6, "key" } }, dto);
            // A code absent from the input leaves the property's current value, so Count stays 9.
            Assert.Equal(9, dto.Count);
        }

        [Fact]
        public void FailedConversionNamesCodeAndTypesAndKeepsCause()
        {
            var error = Assert.Throws<Exception>(() => Read(new Dictionary<byte, object> { { 1, "many" } }));

            // The message names the code, the property type and the value type. The
            // FormatException from parsing "many" is kept as the inner exception.
            Assert.Equal("Error: property [code = 1, type = Int32], value [type = String]", error.Message);
            Assert.IsType<FormatException>(error.InnerException);
        }

        [Fact]
        public void NullDtoGivesEmptyDictionaryAndSharedCodesThrow()
        {
            // A null DTO yields an empty dictionary instead of an error.
            Assert.Empty(CustomObjectMapper.Mapper.ToDictionary<WireDTO>(null));
            Assert.Throws<ArgumentException>(() => new SameCodesDTO().ToDictionary());
        }

        [Fact]
        public void DerivedInstanceFillsItsOwnMembersWhenPassedAsBase()
        {
            // The static type is WireDTO, but code 7 is still expected to reach Extra, so members
            // come from the runtime type.
            WireDTO dto = new DerivedWireDTO();
            CustomObjectMapper.Mapper.SetObjectFromDictionary(new Dictionary<byte, object> { { 6, "key" }, { 7, "more" } }, dto);

            Assert.Equal("more", ((DerivedWireDTO)dto).Extra);
        }

        [Fact]
        public void EqualsIsFalseForAnotherTypeOrNoDto()
        {
            // Equality needs the same runtime type, so equal shared values across base and derived
            // do not count, and a non-DTO argument is also unequal.
            Assert.False(new DerivedWireDTO { Count = 1 }.Equals(new WireDTO { Count = 1 }));
            Assert.False(new WireDTO { Count = 1 }.Equals(1));
        }
    }
}
