// Stand-in for the maker's licence server, which can't be reached here: it refuses every key.
namespace Utilities
{
    public static class LicenceServer
    {
        /// <summary>
        /// Whether the server accepts the licence key: never.
        /// </summary>
        public static bool Validate(string key)
        {
            return false;
        }
    }
}
