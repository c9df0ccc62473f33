/*
 * Builds the main window around a logged-in RepStream. A «Fichier» menu quits, and an «Écrans»
 * menu has one item per entry of Ecrans. A list shows the service's notices, newest first, and a
 * status label shows the state of the link. The stream's events are subscribed on Load and dropped
 * on FormClosed. Their handlers hand the work to the UI thread, where Avis and Lien update the
 * controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LoadResources;
using RepClient;
using RepClient.Constantes;
using TemplateObjet;

namespace FrontEnd
{
	/// <summary>The main window: its menu opens the screens; it lists the service's notices and shows the state of the link.</summary>
	public class FenetrePrincipale : Form
	{
		/// <summary>The screens of the menu «Écrans», one line each (French title, translated; the window it opens).</summary>
		static readonly (string Titre, Func<Form> Ouvre)[] Ecrans =
		{
			("Types de carte", () => new Clients.Carte.ListeTypeCarte()),
			("Fiche stock", () => Fenetre("Fiche stock", new FicheStock.TabFicheStock())),
			("Réservations", () => new GestionVteBis.Reservation.ListeReservation()),
		};

		/// <summary>A window holding a screen that is a control (the stock card).</summary>
		static Form Fenetre(string Titre, Control Ecran)
		{
			var f = new Form { Text = LoadPack.Translate(Titre), ClientSize = new Size(900, 560) };
			Ecran.Dock = DockStyle.Fill;
			f.Controls.Add(Ecran);
			return f;
		}

		private readonly RepStream _Replicateur;
		private readonly ListBox _Avis = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
		private readonly ToolStripStatusLabel _Lien = new ToolStripStatusLabel();
		private bool _Perdu;

		public FenetrePrincipale(RepStream Replicateur)
		{
			_Replicateur = Replicateur;
			Text = LoadPack.ProductName + " - " + Replicateur.CurrentUser.Name + "@" + Replicateur.Host + ":" + Replicateur.Port;
			ClientSize = new Size(640, 400);
			var menu = new MenuStrip();
			var fichier = new ToolStripMenuItem(LoadPack.Translate("Fichier"));
			fichier.DropDownItems.Add(LoadPack.Translate("Quitter"), null, (s, e) => Close());
			var ecrans = new ToolStripMenuItem(LoadPack.Translate("Écrans"));
			foreach (var ecran in Ecrans)
			{
				// Each click calls this entry's factory again, so every click opens a new window,
				// owned by the main window.
				var ouvre = ecran.Ouvre;
				ecrans.DropDownItems.Add(LoadPack.Translate(ecran.Titre), null, (s, e) => ouvre().Show(this));
			}
			menu.Items.AddRange(new ToolStripItem[] { fichier, ecrans });
			var titre = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft, Text = LoadPack.Translate("Avis du service") };
			var etat = new StatusStrip();
			etat.Items.Add(_Lien);
			// Docking runs from the last control added to the first. So the menu docks at the top,
			// the status strip at the bottom, the title under the menu, and _Avis, added first,
			// fills what is left.
			Controls.AddRange(new Control[] { _Avis, titre, etat, menu });
			MainMenuStrip = menu;
			// Lien runs first to show the link as it stands at load. The stream's events are only
			// hooked once the window has loaded.
			Load += (s, e) =>
			{
				Lien(_Replicateur);
				// Program.MiseAJour sets this flag during login when the service is newer but no
				// patch waits.
				if (Program.ServicePlusRecent)
					Avis(LoadPack.StringFormat("Le service ({0}) est plus récent que ce programme ({1}) : pas de mise à jour en attente.", _Replicateur.CurrentService.ProductRevision, LoadPack.ProductVersionToString()));
				_Replicateur.MessageNotification += Notification;
				_Replicateur.LinkStatusChange += LienChange;
			};
			FormClosed += (s, e) =>
			{
				_Replicateur.MessageNotification -= Notification;
				_Replicateur.LinkStatusChange -= LienChange;
			};
		}

		private void Notification(RepStream Source, RepStream.MessageNotificationEventArgs Args)
		{
			// The stream may raise events on another thread. BeginInvoke posts the work to the UI
			// thread, and it needs a live window handle, hence the guard.
			if (!IsDisposed && IsHandleCreated) BeginInvoke((Action)(() => Avis(Args.Message)));
		}

		private void LienChange(RepStream Source)
		{
			if (!IsDisposed && IsHandleCreated) BeginInvoke((Action)(() => Lien(Source)));
		}

		private void Avis(string Message)
		{
			// Inserting at index 0 keeps the newest notice on top, for example "14:05:09
			// message".
			_Avis.Items.Insert(0, DateTime.Now.ToString("HH:mm:ss") + "  " + Message);
		}

		/// <summary>Shows the link's state; once it is lost, tells why (the reason RepStream kept).</summary>
		private void Lien(RepStream Source)
		{
			// LinkState is tested as flags: any state with the Authentificated bit counts as
			// connected. _Perdu lets the disconnection notice be logged once even if the change is
			// raised again.
			if ((Source.LinkState & RepLinkStatus.Authentificated) != 0)
				_Lien.Text = LoadPack.StringFormat("Connecté au service {0}:{1}", Source.Host, Source.Port);
			else if (Source.LinkState == RepLinkStatus.DisConnected && !_Perdu)
			{
				_Perdu = true;
				_Lien.Text = LoadPack.Translate("Déconnecté du service");
				Avis(LoadPack.Translate(EnumDescription.ReturnDescription(Source.BrokeReason)));
			}
		}
	}
}
