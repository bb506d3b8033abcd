using BrataVan.Properties;

namespace BrataVan.Commands.UserAccountControl.Utils
{
    /// <summary>
    /// Keeps the signed-in account in the user settings. The password is accepted for the callers'
    /// sake but not stored: nothing reads it back, and the token is what the server checks.
    /// </summary>
    public static class UserAuthManager
    {
        public static void SaveCredentials(string name, string email, string role, string token, string password)
        {
            Settings.Default.UserName = name;
            Settings.Default.UserEmail = email;
            Settings.Default.UserRole = role;
            Settings.Default.AuthToken = token;
            Settings.Default.Save();
        }

        public static void RemoveCredentials()
        {
            Settings.Default.UserName = string.Empty;
            Settings.Default.UserEmail = string.Empty;
            Settings.Default.UserRole = string.Empty;
            Settings.Default.AuthToken = string.Empty;
            Settings.Default.Save();
        }
    }
}
