/*
 * Relative OAuth paths for authorization and token exchange.
 */
namespace TelneMex.Wistia.Constants
{
    internal static class Endpoints
    {
        public const string AUTHORIZE = "/oauth/authorize";
        public const string ACCESS_TOKEN = "/oauth/token";
    }
}
