using System.Text.Json;

namespace Peltafen.Compliance.EvaluatorServices.Person
{
    /// <summary>
    /// Calls a remote HTTP service with a JSON request.
    /// </summary>
    public interface IRemoteCallService<T>
    {
        T Get(object request, JsonSerializerOptions options);
    }
}
