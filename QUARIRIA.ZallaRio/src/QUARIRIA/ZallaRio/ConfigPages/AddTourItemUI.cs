using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QUARIRIA.ZallaRio.ConfigPages
{
    /// <summary>
    /// Asks for a new tour: its description (not blank and not in use), whether it restarts by
    /// itself and after how many seconds, and whether it is the default tour.
    /// </summary>
    public class AddTourItemUI : Form
    {
        private readonly List<string> m_usedNames;
        private readonly TextBox textBox_Description = new TextBox { Name = "textBox_Description", Dock = DockStyle.Top };
        private readonly CheckBox checkBox_AutoStart = new CheckBox { Name = "checkBox_AutoStart", Text = "Resume after (seconds)", Dock = DockStyle.Top };
        private readonly NumericUpDown numeric_WaitTime = new NumericUpDown { Name = "numeric_WaitTime", Maximum = 999, Dock = DockStyle.Top };
        private readonly CheckBox checkBox_DefaultTour = new CheckBox { Name = "checkBox_DefaultTour", Text = "Default tour", Dock = DockStyle.Top };
        private readonly Button btnOK = new Button { Name = "btnOK", Text = "OK", Dock = DockStyle.Bottom };

        public AddTourItemUI(List<string> usedNames)
        {
            // A null list counts as no names in use.
            m_usedNames = usedNames ?? new List<string>();
            Text = "Add Tour";
            // Docking runs from the last control in the collection to the first, so the top-docked
            // controls show in reverse of this array: description, auto start, wait time, then
            // default tour. OK sits at the bottom.
            Controls.AddRange(new Control[] { checkBox_DefaultTour, numeric_WaitTime, checkBox_AutoStart, textBox_Description, btnOK });
            btnOK.Click += BtnOK_Click;
            AcceptButton = btnOK;
        }

        public string Description { get { return textBox_Description.Text.Trim(); } set { textBox_Description.Text = value; } }
        public bool AutoStart { get { return checkBox_AutoStart.Checked; } set { checkBox_AutoStart.Checked = value; } }
        public int WaitTime { get { return (int)numeric_WaitTime.Value; } set { numeric_WaitTime.Value = value; } }
        public bool DefaultTour { get { return checkBox_DefaultTour.Checked; } set { checkBox_DefaultTour.Checked = value; } }

        /// <summary>
        /// The message that refuses the entries, or null when they can be taken.
        /// </summary>
        public string CheckEntries(out Control control)
        {
            // The out control starts on the description, so the first two failures focus it. It
            // moves to the wait time only for the last check.
            control = textBox_Description;
            if (string.IsNullOrEmpty(Description))
                return Resources.TourDescriptionNotSpecified;
            // Names are compared ignoring case, so "Lobby" is refused while "LOBBY" is in use. The
            // trimmed description is what gets compared.
            if (m_usedNames.Any(x => string.Equals(x, Description, StringComparison.InvariantCultureIgnoreCase)))
                return Resources.TourNameAlreadySpecified;
            control = numeric_WaitTime;
            // The wait time matters only when auto start is checked. Otherwise 0 passes.
            if (AutoStart && WaitTime < 1)
                return Resources.ResumeAfterNotSpecified;
            return null;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            Control control;
            string message = CheckEntries(out control);
            if (message != null)
            {
                MessageBox.Show(this, message);
                control.Focus();
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
