/*
 * Shows a round trip for one request and one response DTO. Each is written to a byte-keyed
 * dictionary, printed, and read back through the shared mapper. The read-back copy is then printed
 * and compared with the original.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obravel.Protocol.Base.DataTransferObjects;
using Obravel.Protocol.Base.RequestAndResponse;
using Obravel.Protocol.Mapper;

namespace Obravel.Protocol.Example
{
    public class MoveRequest : BaseRequest
    {
        [DataMember(Name = "1")]
        public string Unit { get; set; }

        [DataMember(Name = "2")]
        public int X { get; set; }

        [DataMember(Name = "3")]
        public int Y { get; set; }
    }

    public class MoveResponse : BaseResponse
    {
        [DataMember(Name = "1")]
        public bool Accepted { get; set; }

        [DataMember(Name = "2")]
        public int? Turns { get; set; }
    }

    public static class Program
    {
        public static void Main()
        {
            // The IsValid printed here belongs to the read-back copy that Show returns, not to the
            // instance built on this line.
            MoveRequest request = Show(new MoveRequest { Unit = "scout", X = 3, Y = 4 });
            Console.WriteLine("  IsValid: {0}", request.IsValid);

            Show(new MoveResponse { Accepted = true, Turns = 2 });
        }

        /// <summary>
        /// The BaseDTO constraint gives every T both ToDictionary and a mapper Get, so one method
        /// serves requests and responses alike.
        /// </summary>
        private static T Show<T>(T dto) where T : BaseDTO
        {
            Dictionary<byte, object> data = dto.ToDictionary();
            Print(typeof(T).Name + " as a dictionary:", data);

            T result = CustomObjectMapper.Mapper.Get<T>(data);
            Print("  read back:", result.ToDictionary());
            // This prints true only if the values survived the trip through the dictionary.
            Console.WriteLine("  equals the original: {0}", result.Equals(dto));
            return result;
        }

        private static void Print(string title, Dictionary<byte, object> data)
        {
            Console.WriteLine(title);
            foreach (var entry in data)
            {
                Console.WriteLine("    {0} = {1}", entry.Key, entry.Value);
            }
        }
    }
}
