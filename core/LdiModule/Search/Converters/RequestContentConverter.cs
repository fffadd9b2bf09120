using Peltafen.Compliance.Serializations;

namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    public static class RequestContentConverter
    {
        /// <summary>
        /// The terms as JSON, Base64-encoded, as the gateway takes them in the request body.
        /// </summary>
        public static string ToBase64(object terms, PackSearchResourceCommand command)
        {
            return StringUtils.Base64Encode(SerializerUtils.Serialize(terms));
        }
    }
}
