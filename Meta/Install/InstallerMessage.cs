/*
 * Defines the installer wizard's panel sequence and a module-and-message pair that installer code
 * can report.
 */
namespace Meta.Install
{
    public enum WizardPanel
    {
        Welcome,
        License,
        ConnectToDb,
        SelectDb,
        ScriptOptions,
        CreateAdministrator,
        Done,
        Errors
    }

    public class InstallerMessage
    {
        public string Module;
        public string Message;

        /// <summary>
        /// Both arguments are stored exactly as given, including null.
        /// </summary>
        public InstallerMessage(string module, string message)
        {
            this.Module = module;
            this.Message = message;
        }

    }

}
