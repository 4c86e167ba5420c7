/*
 * Base for windows built by the element factory. The constructor creates the window under a
 * parent, finds its content, header and footer by name, and can start it with a transition class.
 * Open removes the last transition class and Close adds one, so USS classes drive showing and
 * hiding while IsOpen tracks the state.
 */
using GarreDex.Core.Plugins;
using GarreDex.Core.Plugins.UI;
using GarreDex.Core.Settings;
using GarreDex.Core.Parameter;
using UnityEngine.UIElements;
using GarreDex.Core.Localization;

namespace GarreDex.Core.UI
{
    public abstract class UIWindow
    {
        // Visually
        private VisualElement m_Window;
        private VisualElement m_Content;
        private VisualElement m_Header;
        private VisualElement m_Footer;

        /// <summary>
        /// Transition class currently on the window, or null once opened; Open removes exactly this
        /// class.
        /// </summary>
        private string m_LastTransition;

        /// <summary>
        /// The root of a UIWindow. The actual rect of the visible window.
        /// </summary>
        public VisualElement Window => m_Window;

        /// <summary>
        /// The content of a UIWindow. This should be the main scrollview or root visual element of the window.
        /// </summary>
        public VisualElement Content => m_Content;

        /// <summary>
        /// The header of a UIWindow.
        /// </summary>
        public VisualElement Header => m_Header;

        /// <summary>
        /// The footer of a UIWindow.
        /// </summary>
        public VisualElement Footer => m_Footer;

        private IReferenceProvider m_ReferenceProvider;
        protected IReferenceProvider ReferenceProvider => m_ReferenceProvider;
        /// <summary>
        /// These forward to the reference provider on every access, so it has to be set before any
        /// of them are used.
        /// </summary>
        protected IUIElementFactory ElementFactory => m_ReferenceProvider.ElementFactory;
        protected ILocalizationSystem LocalizationSystem => m_ReferenceProvider.LocalizationSystem;
        protected IPopupSystem PopupSystem => m_ReferenceProvider.PopupSystem;
        protected ISettingsSystem BuilderSettings => m_ReferenceProvider.BuilderSettings;
        protected IParameterSystem GlobalParameters => m_ReferenceProvider.GlobalParameters;

        private bool m_IsOpen;
        public bool IsOpen => m_IsOpen;

        public UIWindow(IReferenceProvider referenceProvider, VisualElement parent, string transition, WindowStyles styles, string name = "")
        {
            // Assigned first because the ElementFactory call on the next line reads the provider.
            m_ReferenceProvider = referenceProvider;
            m_Window = ElementFactory.CreateWindow(parent, styles, name, true, null, null).Window;

            if (string.IsNullOrEmpty(transition) == false)
            {
                m_Window.AddToClassList(transition);
                m_LastTransition = transition;
            }

            // A window without an element named content uses the window itself as content; header
            // and footer stay null when absent.
            m_Content = m_Window.Q<VisualElement>("content");

            if (m_Content == null)
            {
                m_Content = m_Window;
            }

            m_Header = m_Window.Q<VisualElement>("header");
            m_Footer = m_Window.Q<VisualElement>("footer");
        }

        public virtual void Open()
        {
            m_Window.RemoveFromClassList(m_LastTransition);
            m_LastTransition = null;

            m_IsOpen = true;
        }

        public virtual void Close(string transition = "bottom-side-transition")
        {
            // The class is stored so the next Open can remove it; without an argument the
            // bottom-side transition is used.
            m_Window.AddToClassList(transition);
            m_LastTransition = transition;

            m_IsOpen = false;
        }
    }
}
