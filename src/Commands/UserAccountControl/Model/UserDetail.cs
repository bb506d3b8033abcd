namespace BrataVan.Commands.UserAccountControl.Model
{
    /// <summary>
    /// The account as the server returns it, inside UserResponse.
    /// </summary>
    public class UserDetail
    {
        public string name { get; set; }
        public string email { get; set; }
        public string role { get; set; }
    }
}
