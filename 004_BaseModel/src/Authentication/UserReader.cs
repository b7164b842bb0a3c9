// Stand-in for the provider's hidden user list. The program ships the list and its key
// hidden (ApplicationResources' user_config and magic_key); nothing hidden is decoded here,
// so this reader keeps what it is given and finds no user, and the sign-in check stays in force.
namespace BaseModel.Authentication
{
    /// <summary>
    /// Looks users up in the provider's user list; this stand-in knows no user.
    /// </summary>
    public class UserReader
    {
        private readonly string configuration;

        private readonly string key;

        public UserReader(string configuration, string key)
        {
            this.configuration = configuration;
            this.key = key;
        }

        /// <summary>
        /// The user with that name and password; null for an unknown user, which every user is
        /// to this stand-in.
        /// </summary>
        public UserInfo GetUser(string name, string pass)
        {
            return null;
        }
    }

    /// <summary>
    /// A signed-in user.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// The name shown for the user.
        /// </summary>
        public string Label { get; set; }
    }
}
