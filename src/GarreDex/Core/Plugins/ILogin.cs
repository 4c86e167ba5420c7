namespace GarreDex.Core.Plugins
{
    /// <summary>
    /// Login state is also written to the parameter named by IsLoggedInParameterKey.
    /// </summary>
    public interface ILogin
    {
        bool IsLoggedIn { get; }
        void StartLogin();
        void Logout();

        /// <summary>
        /// The parameter key to write to when login status changes.
        /// </summary>
        public string IsLoggedInParameterKey { get; }
    }
}
