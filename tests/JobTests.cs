/*
 * Tests DTO behaviour through the shared mapper. It covers writing mapped properties to a
 * dictionary keyed by DataMember codes, reading into new and existing instances, value equality
 * with matching hashes, request validity defaults, and round trips of responses and nullable
 * members. Only properties marked with DataMember take part in mapping.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obravel.Protocol.Base.DataTransferObjects;
using Obravel.Protocol.Base.RequestAndResponse;
using Obravel.Protocol.Mapper;
using Obravel.Protocol.RequestAndResponse;
using Xunit;

namespace Obravel.Protocol.Tests
{
    public class PlayerDTO : BaseDTO
    {
        [DataMember(Name = "1")]
        public int Id { get; set; }

        [DataMember(Name = "2")]
        public string Name { get; set; }

        [DataMember(Name = "5")]
        public int? Bonus { get; set; }

        /// <summary>
        /// Without DataMember this property is never written out, and reading leaves it untouched.
        /// </summary>
        public string NotMapped { get; set; }
    }

    public class LoginRequest : BaseRequest
    {
        [DataMember(Name = "1")]
        public string Login { get; set; }
    }

    public class LoginResponse : BaseResponse
    {
        [DataMember(Name = "1")]
        public long SessionId { get; set; }
    }

    public class JobTests
    {
        [Fact]
        public void DtoMapsToDictionaryByDataMemberCodes()
        {
            var dto = new PlayerDTO { Id = 7, Name = "Ann", NotMapped = "x" };

            // An unset nullable still appears, as code 5 with a null value, while NotMapped is
            // absent.
            var expected = new Dictionary<byte, object> { { 1, 7 }, { 2, "Ann" }, { 5, null } };
            Assert.Equal(expected, dto.ToDictionary());
        }

        [Fact]
        public void DictionaryIsReadIntoNewAndExistingDto()
        {
            // Id arrives as the float 3.0f, and the test expects it converted to the int 3.
            var data = new Dictionary<byte, object> { { 1, 3.0f }, { 2, "Bob" } };

            PlayerDTO created = CustomObjectMapper.Mapper.Get<PlayerDTO>(data);
            Assert.Equal(3, created.Id);
            Assert.Equal("Bob", created.Name);

            // Filling an existing instance sets only the mapped members, so NotMapped keeps
            // "kept".
            var existing = new PlayerDTO { NotMapped = "kept" };
            CustomObjectMapper.Mapper.SetObjectFromDictionary(data, existing);
            Assert.Equal(3, existing.Id);
            Assert.Equal("Bob", existing.Name);
            Assert.Equal("kept", existing.NotMapped);
        }

        [Fact]
        public void DtosCompareByValue()
        {
            var a = new PlayerDTO { Id = 1, Name = "Ann", Bonus = 4 };
            var b = new PlayerDTO { Id = 1, Name = "Ann", Bonus = 4 };

            Assert.Equal(a, b);
            // Equal values must give equal hash codes, and changing one mapped property must break
            // equality.
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            b.Name = "Bob";
            Assert.NotEqual(a, b);
        }

        [Fact]
        public void RequestIsValidAndResponseMapsLikeAnyDto()
        {
            IBaseRequest request = new LoginRequest { Login = "ann" };
            // LoginRequest adds no validation, so the expected defaults are valid with a null
            // error message.
            Assert.True(request.IsValid);
            Assert.Null(request.GetErrorMessage());

            var response = new LoginResponse { SessionId = 42 };
            Assert.Equal(response, CustomObjectMapper.Mapper.Get<LoginResponse>(response.ToDictionary()));
        }

        [Fact]
        public void NullableMemberSurvivesRoundTrip()
        {
            var dto = new PlayerDTO { Id = 1, Name = "Ann", Bonus = 2 };

            Assert.Equal(dto, CustomObjectMapper.Mapper.Get<PlayerDTO>(dto.ToDictionary()));
        }
    }
}
