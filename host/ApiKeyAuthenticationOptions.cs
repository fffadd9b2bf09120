/*
 * Options of the API key scheme; they add nothing to AuthenticationSchemeOptions.
 */
using Microsoft.AspNetCore.Authentication;

namespace Peltafen.Compliance.Web.Host
{
    public class ApiKeyAuthenticationOptions : AuthenticationSchemeOptions
    {
    }
}
