/*
 * Carries the client application's name and version, set once; the example passes "example" and
 * "1".
 */
namespace com.garrarel.snowstorm.communication.application
{
    public class Application
    {
        public readonly string Name;
        public readonly string Version;

        public Application(string name, string version)
        {
            Name = name;
            Version = version;
        }
    }
}
