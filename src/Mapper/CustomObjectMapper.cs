using Obravel.Protocol.Base.Mapper;

namespace Obravel.Protocol.Mapper
{
    /// <summary>
    /// The one mapper that DTOs write with and callers read back with.
    /// </summary>
    public static class CustomObjectMapper
    {
        public static IObjectMapper Mapper { get; } = new BaseObjectMapper();
    }
}
