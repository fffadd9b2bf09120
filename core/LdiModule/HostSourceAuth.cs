namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// How a client source is signed in to.
    /// </summary>
    public class HostSourceAuth
    {
        public string Url { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
