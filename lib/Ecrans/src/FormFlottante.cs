using System;
using System.Drawing;
using System.Windows.Forms;
using Parametre;

namespace AvForm
{
    /// <summary>The window a tab of a card floats in (TabForm.Flotter); closing it docks the tab back.</summary>
    public class FormFlottante : Form
    {
        private readonly TabForm _Tab;
        private readonly Control _Parent;

        public FormFlottante(TabForm Tab)
        {
            _Tab = Tab;
            _Parent = Tab.Parent;
            Text = Tab.Titre;
            MinimumSize = Tab.FormMinimumSize;
            ClientSize = new Size(Tab.FormWidth, Tab.FormHeight);
            _Parent?.Controls.Remove(Tab);
            Tab.Dock = DockStyle.Fill;
            Controls.Add(Tab);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            Controls.Remove(_Tab);
            _Parent?.Controls.Add(_Tab);
            _Tab.Encre();
        }

        /// <summary>
        /// A tab of a card (the stock card's tabs...): it follows the card through ContextControlChanged,
        /// and can float in its own window of FormWidth x FormHeight (EventFlottant), then dock back (EventEncrage).
        /// </summary>
        public class TabForm : UserControl
        {
            public delegate void EventMoveEncrage(object sender, EventArgs e);

            protected ToolTip vToolTip = new ToolTip();
            private FormFlottante _Fenetre;

            public event EventMoveEncrage EventEncrage;
            public event EventMoveEncrage EventFlottant;

            public string Titre { get; set; } = "";
            public string NomDeSauveGarde { get; set; } = "";
            public int FormWidth { get; set; } = 300;
            public int FormHeight { get; set; } = 300;
            public Size FormMinimumSize { get; set; }
            public Size FormSize
            {
                get { return new Size(FormWidth, FormHeight); }
                set { FormWidth = value.Width; FormHeight = value.Height; }
            }

            /// <summary>The tab is the one shown by its card (or floats), as the last ContextControlChanged said.</summary>
            public bool IsVisible { get; private set; }

            /// <summary>The card changed (product, store...) or shows/hides this tab.</summary>
            public virtual void ContextControlChanged(Control ContextControl, bool IsVisible)
            {
                this.IsVisible = IsVisible;
            }

            /// <summary>Applies the user's look (colours of the theme) to the tab.</summary>
            public virtual void UpdateIU(UserConfort UserConfort)
            {
            }

            public bool Flottant { get { return _Fenetre != null; } }

            /// <summary>Takes the tab out of its card into a window of its own.</summary>
            public void Flotter()
            {
                if (_Fenetre != null) return;
                _Fenetre = new FormFlottante(this);
                _Fenetre.Show(_Fenetre.Owner);
                EventFlottant?.Invoke(this, EventArgs.Empty);
            }

            internal void Encre()
            {
                _Fenetre = null;
                EventEncrage?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
