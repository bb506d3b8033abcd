namespace BrataVan.Commands.UserAccountControl.Model
{
    /// <summary>
    /// Answer of the register and login requests: the session token and the account.
    /// </summary>
    public class UserResponse
    {
        public string token { get; set; }
        public UserDetail user { get; set; }
    }
}
