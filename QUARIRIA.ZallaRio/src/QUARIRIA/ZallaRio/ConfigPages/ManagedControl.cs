using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUARIRIA.ZallaRio.ConfigPages
{
    /// <summary>
    /// Base of the config pages: the host hands a page the object it configures, shows it under
    /// its caption, activates and deactivates it, and asks it to load and save.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ManagedControl : UserControl, SymConfig.IActivateConfigPage, SymConfig.IConfigPage
    {
        /// <summary>
        /// Only used in the debug log lines.
        /// </summary>
        protected string m_configPageId = "";

        /// <summary>
        /// COM creation needs this public parameterless constructor; the caption is then empty.
        /// </summary>
        public ManagedControl()
            : this("")
        {
        }

        public ManagedControl(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; private set; }

        public object ConfigurableObject { get; set; }

        /// <summary>
        /// The interface members only forward to the protected virtuals, so pages override
        /// ActivatePage, LoadPage and the rest rather than the interfaces.
        /// </summary>
        void SymConfig.IActivateConfigPage.Activate()
        {
            ActivatePage();
        }

        void SymConfig.IActivateConfigPage.Deactivate()
        {
            DeactivatePage();
        }

        void SymConfig.IConfigPage.LoadPage()
        {
            LoadPage();
        }

        void SymConfig.IConfigPage.SavePage(object configurableObject)
        {
            SavePage(configurableObject);
        }

        protected virtual void ActivatePage()
        {
            DebugLog("ActivatePage " + m_configPageId);
        }

        protected virtual void DeactivatePage()
        {
            DebugLog("DeactivatePage " + m_configPageId);
        }

        protected virtual void LoadPage()
        {
            DebugLog("LoadPage " + m_configPageId);
        }

        protected virtual void SavePage(object configurableObject)
        {
            DebugLog("SavePage " + m_configPageId);
        }

        /// <summary>
        /// Every page logs with this prefix unless it overrides this method.
        /// </summary>
        protected virtual void DebugLog(string txt)
        {
            Trace.WriteLine("[ManagedControl]" + txt);
        }
    }
}
