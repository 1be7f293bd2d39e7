/*
 * Holds the HTML pages written to the browser after the OAuth2 redirect and the warning logged
 * when a redirect is rejected.
 */
namespace TelneMex.OAuth2
{
	public class Constants
	{
		/// <summary>
		/// {0} receives the HTML-encoded error value from the redirect's query string.
		/// </summary>
		public const string HTML_AUTHENTICATION_ERROR = "<html><head><title>Authentication was failed</title></head><body>{0}. You may now close this window...</body></HTML>";
		public const string HTML_AUTHENTICATION_SUCCESSFUL = "<html><head><title>Authentication Token Received</title></head><body>Received verification code. You may now close this window...</body></HTML>";
		public const string HTML_AUTHENTICATION_UNDEFINED_ERROR = "<html><head><title>Authentication was failed</title></head><body>An error has occurred. An undefined query was received. You may now close this window...</body></HTML>";

		public const string AUTHENTICATION_UNDEFINED_ERROR = "An undefined query was received.";
	}
}
