namespace Sniper.Networking.Responses
{
	/// <summary>
	/// A new account: the session, the country and the user id, read as AuthResponse reads them.
	/// The user id is kept in PlayerPrefs, so later runs authenticate instead of registering.
	/// </summary>
	public class RegistrationResponse : AuthResponse
	{
	}
}
