using Peltafen.Compliance.Errors;

namespace Peltafen.Compliance.LdiModule.Search.Converters
{
    public static class RequestContentValidator
    {
        /// <summary>
        /// Adds an error to the collection when there are no terms to send.
        /// </summary>
        public static void Validate(object terms, PackSearchResourceSource source, PackSearchResourceCommand command, ErrorCollection errors)
        {
            if (terms is null)
            {
                errors.Add(new Error($"The {command} search for {source} has no terms."));
            }
        }
    }
}
