/*
 * Button subclasses that show one of two bitmaps depending on Enabled, choosing again on every
 * paint. Each subclass constructor passes a pair of resource icons to the protected SetImages. The
 * arrow buttons pass the same icon twice, so they look the same enabled or disabled.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUARIRIA.ZallaRio.ConfigPages
{
    public class StateButton : Button
    {
        private Image m_normalImage;
        private Image m_disabledImage;

        public StateButton()
        {

        }

        /// <summary>
        /// Image stays null until this runs, so subclasses call it from their constructors.
        /// </summary>
        protected void SetImages(Icon normal, Icon disabled)
        {
            // Takes the 16x16 form of each icon before converting it, so every button shows the
            // same image size.
            m_normalImage = new Icon(normal, new Size(16, 16)).ToBitmap();
            m_disabledImage = new Icon(disabled, new Size(16, 16)).ToBitmap();
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // The image is chosen at paint time rather than when Enabled changes, so each repaint
            // shows the current state.
            if(false == this.Enabled)
            {
                this.Image = m_disabledImage;
            }
            else
            {
                this.Image = m_normalImage;
            }
            // Image is set before the base paint so the chosen bitmap is drawn in this same pass.
            base.OnPaint(pevent);
        }
    }

    public class DeleteButton : StateButton
    {
        public DeleteButton() : base()
        {
            this.SetImages(Resources.DeleteIcon, Resources.DeleteDisabledIcon);
        }
    }

    public class AddButton : StateButton
    {
        public AddButton() : base()
        {
            this.SetImages(Resources.NewIcon, Resources.NewDisabledIcon);
        }
    }

    public class ArrowDownButton : StateButton
    {
        public ArrowDownButton() : base()
        {
            this.SetImages(Resources.ArrowDownIcon, Resources.ArrowDownIcon);
        }
    }

    public class ArrowUpButton : StateButton
    {
        public ArrowUpButton() : base()
        {
            this.SetImages(Resources.ArrowUpIcon, Resources.ArrowUpIcon);
        }
    }

    public class ArrowRightButton : StateButton
    {
        public ArrowRightButton() : base()
        {
            this.SetImages(Resources.ArrowRightIcon, Resources.ArrowRightIcon);
        }
    }

    public class ArrowLeftButton : StateButton
    {
        public ArrowLeftButton() : base()
        {
            this.SetImages(Resources.ArrowLeftIcon, Resources.ArrowLeftIcon);
        }
    }
}
