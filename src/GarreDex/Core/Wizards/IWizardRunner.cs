using System;

namespace GarreDex.Core.Wizards
{
    /// <summary>
    /// Recieves data from wizard and opens the required pages.
    /// </summary>
    public interface IWizardRunner
    {
        /// <summary>
        /// Runs multiple wizards
        /// </summary>
        /// <param name="names">The names of the wizards to run.</param>
        void RunWizards(string[] names, Action onCancel);

        /// <summary>
        /// Runs a wizard by providing it's name.
        /// </summary>
        /// <param name="name">The arguments the wizard needs. Arguments are separated with "/"</param>
        void RunWizardByName(string name, Action onCancel);

        /// <summary>
        /// Runs a wizard by providing the wizard itself.
        /// </summary>
        /// <param name="wizard">The wizard to run.</param>
        void RunWizard(Plugins.IWizard wizard, Action onCancel);
    }
}
