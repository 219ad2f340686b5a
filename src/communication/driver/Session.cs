/*
 * Holds an access token; the example takes it from its first argument.
 */
namespace com.garrarel.snowstorm.communication.driver
{
    public class Session
    {
        public readonly string AccessToken;

        public Session(string accessToken)
        {
            AccessToken = accessToken;
        }
    }
}
