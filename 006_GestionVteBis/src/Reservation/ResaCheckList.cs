/*
 * Walks a reservation one remaining unit at a time and records, for each unit, the outcome the
 * user picks in the article control. Init loads the order on a background Traitment, creates one
 * State per remaining unit, queues the States and fills the list. DO then shows the head of the
 * queue. The Action handler accepts, requeues or cancels that unit and may post a stock movement
 * through Ajustement. When the queue empties, AllDone validates or just saves the order. The
 * queue, the list and the row Tags share the same State objects, so GetItem can find a row by
 * reference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Listes;
using VegaControl;
using AvForm;
using AvControl;
using AvSaisie;
using GestionVteBis.Reservation;
using LoadResources;
using InfosReaders;
using RepMetier;
using RepCommon;
using ralrifen_GestionStock.Metier.Mouvement;
using RepGestionBase;
using DesignProgress;
using TemplateObjet.API;
using LienSGBDM.Impressions;
using ImpressionDirect.ParamIDirect;
using Parametre;
using TemplateObjet;
using LienSGBDM;
using RepGestionSQL;
using CustomReports;
using VegaControl.Templates;
using Traitment = DesignProgress.Traitment;
using BStyle = Browse.BStyle;

namespace GestionVteBis.Reservation
{
    public class ResaCheckList : VForm
    {
        /// <summary>
        /// Stays null until Init's background work ends, so the handler, DO, AllDone and the print
        /// button must only run after Init's end callback.
        /// </summary>
        private piu_iCatalog.GestionCdes.CommandeClient _Cde = null;
        /// <summary>
        /// _States keeps every unit in load order to build the list, and _TODO holds the units
        /// still undecided. The head of _TODO is always the unit shown in the control.
        /// </summary>
        private List<State> _States = new List<State>();
        private Queue<State> _TODO = new Queue<State>();

        private IContainer components = null;
        private VGroupBox vGroupBox1;
        private BListView bListView1;
        private BColumnHeader bColumnHeader1;
        private ResaCheckListArtControl resaCheckListArtControl1;
        private VPanel vPanelRecap;
        private VPanel vPanel2;
        private VPanel vPanel1;
        private VButtonTemplate vButtonTemplate1;
        private VButton vButtonBonResa;
        private BStyle bStyle1;
        private BStyle bStyle2;
        private BStyle bStyle3;

        public ResaCheckList()
        {
            this.InitializeComponent();
            // Each branch acts on the queue head that DO last showed, then ends in DO, either
            // directly or in an end callback, so the next unit is shown or AllDone runs.
            this.resaCheckListArtControl1.Action += delegate (ResaCheckListArtControl.ActionEventArgs args)
            {
                State currentState = this._TODO.Peek();
                currentState.Choix = args.Choix;

                switch (args.Choix)
                {
                    case ResaCheckListArtControl.Choix.OK:

                        // Apparence picks the row style: 2 marks accepted units here and 1 marks
                        // cancelled ones below.
                        this.bListView1.Items[this.GetItem(currentState)].data[0].Apparence = 2;
                        this._TODO.Dequeue();
                        this.DO();
                        break;
                    case ResaCheckListArtControl.Choix.TraiterPlusTard:
                    case ResaCheckListArtControl.Choix.AttendreStock:

                        // Moving the head to the tail brings this unit back after all the others.
                        // When it is the only unit left, DO shows it again at once.
                        this._TODO.Enqueue(this._TODO.Dequeue());
                        this.DO();
                        break;
                    case ResaCheckListArtControl.Choix.PlusDeStock:

                        // Cancels one unit of this product and size on the order in memory. Unlike
                        // PlusDeStockReel, no stock movement is posted.
                        this._Cde.Annulation(currentState.Detail.LigneCdeClient.Produit.NoCritmod, currentState.Detail.Taille.NoLibTaille, 1);
                        this.bListView1.Items[this.GetItem(currentState)].data[0].Apparence = 1;
                        this._TODO.Dequeue();

                        DO();
                        break;
                    case ResaCheckListArtControl.Choix.Defaut:
                    case ResaCheckListArtControl.Choix.Incomplet:
                        // The adjustment runs inside SGBDM.Action and the end callback calls DO.
                        // Nothing is dequeued here, so DO shows the current queue head again.
                        SGBDM.Action(this.FindForm(), (ContexteFrontEnd c) =>
                        {
                            this.Ajustement(c, args.Choix);
                        },
                        (Traitment t) =>
                        {
                            DO();
                        });
 
                        break;
                    case ResaCheckListArtControl.Choix.PlusDeStockReel:

                        // The cancellation and the movement both run in the background action,
                        // while the row style and the dequeue wait for the end callback.
                        SGBDM.Action(this.FindForm(), (ContexteFrontEnd c) =>
                        {
                            this._Cde.Annulation(currentState.Detail.LigneCdeClient.Produit.NoCritmod, currentState.Detail.Taille.NoLibTaille, 1);
                            this.Ajustement(c, args.Choix);
                        },
                        (Traitment t) =>
                        {
                            this.bListView1.Items[this.GetItem(currentState)].data[0].Apparence = 1;
                            this._TODO.Dequeue();
                            DO();
                        });
                        break;
                    default:
                        break;
                }
            };
        }

        /// <summary>
        /// Reads the article row for the head unit's product, size and store. When the computed
        /// stock is positive, it posts a reception movement flagged as a cancelled sale, then saves
        /// and closes it. Returns true on every path.
        /// </summary>
        private bool Ajustement(ContexteMetier ContexteMetier, ResaCheckListArtControl.Choix reason)
        {
            State currentState = this._TODO.Peek();

            InfosMagasin magasin = InfosMagasin.CreateFromNo(ContexteMetier.ProgressTraitment, ContexteMetier.Pool, _Cde.No_Magasin);

            // These defaults stay when the query finds no row, and stock left at 0 makes the
            // method return before any movement.
            string no_groupe_taxe = "0";
            string no_article = "0";
            int stock = 0;

            // Stock is taken as stock minus qrev, and the three keys are formatted into the SQL as
            // Int64 values.
            ContexteMetier.SQLReader(String.Format("SELECT m.no_groupe_taxe, a.no_article, a.stock - a.qrev as stock FROM article AS a LEFT JOIN critmod AS c ON (c.no_critmod = a.no_critmod) LEFT JOIN modele AS m ON (m.no_modele = c.no_modele) WHERE a.no_libtaille = {0} AND c.no_critmod = {1} AND a.no_magasin = {2}", Convert.ToInt64(currentState.Detail.Taille.NoLibTaille), Convert.ToInt64(currentState.Detail.LigneCdeClient.Produit.NoCritmod), Convert.ToInt64(magasin.NoMagasin)), (SQLReaderResult data) =>
            {
                no_groupe_taxe = data.DataReader.GetString(0);
                no_article = data.DataReader.GetString(1);
                // Adds 1 for the unit being handled, so stock 4 with qrev 2 gives 2 + 1 = 3. With
                // several rows, the last row read wins.
                stock = data.DataReader.GetInt32(2) + 1;
            });

            // For example, stock 0 with qrev 1 gives -1 + 1 = 0, so no movement is written.
            if (stock <= 0)
            {
                return true;
            }

            MetierEntrer me = MetierEntrer.CreateReception(ContexteMetier);
            {
                me.AddEntete(Convert.ToInt64(magasin.NoMagasin), null);


                me.SetAllDateEnt(DateTime.Now);
                me.SetAllFlagType(TypeMvt.VENTE_ANNULEE);

                string petitLibelle = "";

                // The label holds the reason, the formatted order code and the current user's
                // name. Any other reason falls back to the generic label.
                switch (reason)
                {
                    case ResaCheckListArtControl.Choix.PlusDeStockReel:
                        petitLibelle = LoadPack.StringFormat("manquant/résa #{0} ({1})", _Cde.CodeCdeFormated, Parametre.CurrentUser.Params.Username);
                        break;
                    case ResaCheckListArtControl.Choix.Incomplet:
                        petitLibelle = LoadPack.StringFormat("incomplet/résa #{0} ({1})", _Cde.CodeCdeFormated, Parametre.CurrentUser.Params.Username);
                        break;
                    case ResaCheckListArtControl.Choix.Defaut:
                        petitLibelle =  LoadPack.StringFormat("défectueux/résa #{0} ({1})", _Cde.CodeCdeFormated, Parametre.CurrentUser.Params.Username);
                        break;
                    default:
                        petitLibelle = LoadPack.StringFormat("divers/résa #{0} ({1})", _Cde.CodeCdeFormated, Parametre.CurrentUser.Params.Username);
                        break;
                }

                me.SetAllLibelle(petitLibelle);

                foreach (ralrifen_GestionStock.Metier.Mouvement.MetierEntrer.Ligne ll in me.AddLigne(ContexteMetier, null, Convert.ToInt64(currentState.Detail.LigneCdeClient.Produit.NoCritmod), null, true))
                {
                    ralrifen_GestionStock.Metier.Mouvement.MetierEntrer.Detail msd = ll.AddDetail(ContexteMetier, null, Convert.ToInt64(currentState.Detail.Taille.NoLibTaille), null, null, null, null);
                    // PlusDeStockReel removes the whole computed stock (3 gives a quantity of -3),
                    // while the other reasons remove exactly one unit.
                    if (reason == ResaCheckListArtControl.Choix.PlusDeStockReel)
                    {
                        msd.Qte = -stock;
                    }
                    else
                    {
                        msd.Qte = -1;
                    }
                }
            }

            // Saves first, then closes the movement.
            me.Sauvegarde(ContexteMetier, true);

            me.Cloture(ContexteMetier);

            return true;
        }

        /// <summary>
        /// Clearing both collections first lets Init run again on the same form without keeping
        /// units from an earlier reservation.
        /// </summary>
        public void Init(string no_reservation)
        {
            this._States.Clear();
            this._TODO.Clear();

            new Traitment().OnDo((Traitment prg, ProgressStats stats) =>
            {
                piu_iCatalog.GestionCdes.CommandeClient d = piu_iCatalog.GestionCdes.CommandeClient.CreateFromNoCdeClient(new ContexteFrontEnd(prg), no_reservation);

                foreach (piu_iCatalog.GestionCdes.LigneCommandeClient lcc in d)
                {
                    foreach (piu_iCatalog.GestionCdes.DetailLigneCommandeClient dlcc in lcc)
                    {
                        // A detail with Qte_restante 3 gives three separate States sharing one
                        // Detail, and a detail with 0 gives none.
                        for (int xl = 0; xl < dlcc.Qte_restante; xl++)
                        {
                            this._States.Add(new State(dlcc));
                        }
                    }
                }

                foreach (State s in this._States)
                {
                    this._TODO.Enqueue(s);
                }

                this._Cde = d;

            }).OnEnd((Traitment prg, Exception e, ref bool cancel) =>
            {
                // A load error closes the form with Cancel, and the list is never built.
                if (e != null)
                {
                    MessageBox.Show(e.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    cancel = true;
                    this.DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }

                // An empty queue closes the form with OK straight away, without going through
                // AllDone, so the order is not saved from here.
                if (this._TODO.Count == 0)
                {
                    MessageBox.Show(LoadPack.Translate("Il n'y a rien à confirmer pour cette réservation, ce travail a déjà été fait."), LoadPack.StringFormat("Réservation n°{0}", this._Cde.CodeCdeFormated), MessageBoxButtons.OK);
                    this.DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    this.Text = LoadPack.StringFormat("Gestion de la réservation n°{0} // {1} {2}",
                     this._Cde.CodeCdeFormated,
                     FormatString.UcWords(this._Cde.Client.Prenom),
                     this._Cde.Client.Nom.ToUpper());

                    // The recap list only shows when more than one unit was ordered.
                    this.vPanelRecap.Visible = (this._Cde.QteCde > 1);

                    this.bListView1.Items.Clear();
                    foreach (State s in this._States)
                    {
                        // The row text is the model code in upper case, four level labels and the
                        // size. The Tag holds the State so GetItem can match the row by reference.
                        BListViewItem ni = new BListViewItem(s.Detail.LigneCdeClient.Produit.CodeModele.ToUpper() + " " + s.Detail.LigneCdeClient.Produit.Niv1Libelle + " " + s.Detail.LigneCdeClient.Produit.Niv2Libelle + " " + s.Detail.LigneCdeClient.Produit.Niv3Libelle + " " + s.Detail.LigneCdeClient.Produit.Niv4Libelle + " // " + s.Detail.Taille.Libelle.ToUpper());
                        ni.Tag = s;
                        this.bListView1.Items.Add(ni);

                    }

                    // Called only after the list is filled, because DO selects the head's row
                    // through GetItem.
                    this.DO();
                }
            }).BeginExecute(this.FindForm());
        }

        /// <summary>
        /// Compares Tags by reference in list order. When no row matches it returns 0, which is the
        /// first row.
        /// </summary>
        private int GetItem(State searchState)
        {
            int c = 0;
            foreach (BListViewItem n in this.bListView1.Items)
            {
                if (n.Tag == searchState)
                {
                    return c;
                }

                c++;
            }

            return 0;
        }

        /// <summary>
        /// Shows the queue head in the article control and selects its row, or finishes the
        /// reservation when the queue is empty.
        /// </summary>
        public void DO()
        {
            if (this._TODO.Count > 0)
            {
                State currentState = this._TODO.Peek();
                this.bListView1.Selected = GetItem(currentState);
                this.resaCheckListArtControl1.WorkOn(currentState.Detail);
            }
            else
            {
                this.AllDone();
            }
        }

        private void vButtonTemplate1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Runs once the queue is empty. It validates the reservation when any quantity remains on
        /// the order and saves the order in every case. The closing message depends on which path
        /// ran.
        /// </summary>
        public void AllDone()
        {
            bool confirme = false;

            new Traitment().OnDo((Traitment prg, ProgressStats stats) =>
            {
                if (this._Cde.QteRestante > 0)
                {
                    // Set inside the background work and read in the end callback to choose
                    // between the confirmation message and the cancellation message.
                    confirme = true;
                    this._Cde.ValideReservation(new ContexteFrontEnd(prg));
                }

                this._Cde.Sauvegarde(new ContexteFrontEnd(prg));

            }).OnEnd((Traitment prg, Exception e, ref bool cancel) =>
            {
                if (e != null)
                {
                    // A save or validation error closes the form with Cancel and shows no summary.
                    MessageBox.Show(e.Message, LoadPack.Translate("Fin de la gestion de la réservation"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    cancel = true;
                    this.DialogResult = DialogResult.Cancel;
                    Close();
                    return;
                }

                StringBuilder sb = new StringBuilder();

                if (confirme)
                {
                    sb.AppendLine("- " + LoadPack.Translate("Le client a été prévenu de l'avancée de la réservation."));
                    sb.AppendLine("- " + LoadPack.Translate("Mettez les articles confirmés de côté."));
                }
                else
                {
                    sb.AppendLine(LoadPack.Translate("Le client a été informé de l'annulation de sa réservation."));
                }

                MessageBox.Show(sb.ToString(), LoadPack.Translate("Fin de la gestion de la réservation"), MessageBoxButtons.OK);
                this.DialogResult = DialogResult.OK;
                Close();
            }).BeginExecute(this.FindForm());
        }

        /// <summary>
        /// Builds a map from the Reservation type to a list holding this order's number, then
        /// builds the report in the background. The print environment is only launched when the
        /// report came back non-null.
        /// </summary>
        private void vButtonBonResa_Click(object sender, EventArgs e)
        {
            Dictionary<TypeCdeClient, List<String>> nosByType = new Dictionary<TypeCdeClient, List<string>>();
            nosByType.Add(TypeCdeClient.Reservation, new List<string>());
            nosByType[TypeCdeClient.Reservation].Add(this._Cde.NoCde);

            CustomReportFormater liasse = null;

            SGBDM.Action(this.FindForm(), (ContexteFrontEnd c) =>
            {
                liasse = OptionIDirect.PortTicket.ImpressionReservation(c, nosByType);
            },
            (Traitment t) =>
            {
                if (liasse != null)
                {
                    VReporter.LoadPrintEnvAndLaunch(this, (ContexteMetier ctx) => { return liasse; });
                }
            });
        }

        /// <summary>
        /// Disposes the designer container before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The three styles go into StyleCase in order (no icon, Annuler icon, Ok
        /// icon), and the Apparence values set in the handler index into this list.
        /// </summary>
        private void InitializeComponent()
        {
            this.bColumnHeader1 = new BColumnHeader();
            this.bListView1 = new BListView();
            this.vGroupBox1 = new VGroupBox();
            this.vPanelRecap = new VPanel();
            this.vPanel2 = new VPanel();
            this.vPanel1 = new VPanel();
            this.vButtonTemplate1 = new VButtonTemplate();
            this.vButtonBonResa = new VButton();
            this.bStyle1 = new BStyle();
            this.bStyle2 = new BStyle();
            this.bStyle3 = new BStyle();
            this.resaCheckListArtControl1 = new ResaCheckListArtControl();
            this.vGroupBox1.SuspendLayout();
            this.vPanelRecap.SuspendLayout();
            this.vPanel2.SuspendLayout();
            this.vPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bColumnHeader1
            // 
            this.bColumnHeader1.ColFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bColumnHeader1.ColForeColor = Color.Black;
            this.bColumnHeader1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bColumnHeader1.ForeColor = SystemColors.ControlText;
            this.bColumnHeader1.IconPackImg = null;
            this.bColumnHeader1.ListView = this.bListView1;
            this.bColumnHeader1.MargeColumn = new Rectangle(0, 0, 0, 0);
            this.bColumnHeader1.SFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bColumnHeader1.Text = "Article réservé";
            this.bColumnHeader1.Width = 240;
            // 
            // bListView1
            // 
            this.bListView1.BackColor_ligne1 = Color.FromArgb(220, 232, 255);
            this.bListView1.BackColor_ligne2 = SystemColors.Window;
            this.bListView1.ColorDisable = SystemColors.GrayText;
            this.bListView1.ColorFondTotal = SystemColors.Window;
            this.bListView1.ColorGrille = Color.LightGray;
            this.bListView1.ColorPreSelectFond = Color.FromArgb(233, 242, 250);
            this.bListView1.ColorSelectContour = SystemColors.Highlight;
            this.bListView1.ColorSelectFond = Color.FromArgb(189, 219, 248);
            this.bListView1.ColorTotal = SystemColors.WindowText;
            this.bListView1.Columns.AddRange(new BColumnHeader[] {
            this.bColumnHeader1});
            this.bListView1.Dock = DockStyle.Fill;
            this.bListView1.FenetrePop = false;
            this.bListView1.ForeColor_ligne1 = SystemColors.WindowText;
            this.bListView1.ForeColor_ligne2 = SystemColors.WindowText;
            this.bListView1.Location = new Point(3, 16);
            this.bListView1.Metro = false;
            this.bListView1.Name = "bListView1";
            this.bListView1.Size = new Size(250, 426);
            this.bListView1.StyleCase.AddRange(new BStyle[] {
            this.bStyle1,
            this.bStyle2,
            this.bStyle3});
            this.bListView1.TabIndex = 0;
            this.bListView1.TailleHeader = 20;
            this.bListView1.Tailleligne = 18;
            this.bListView1.TailleSupHeader = 20;
            this.bListView1.Text = "bListView1";
            this.vToolTip.SetToolTip(this.bListView1, "");
            this.bListView1.TreeColumn = null;
            // 
            // vGroupBox1
            // 
            this.vGroupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.vGroupBox1.BackColor = SystemColors.Control;
            this.vGroupBox1.Controls.Add(this.bListView1);
            this.vGroupBox1.Location = new Point(8, 8);
            this.vGroupBox1.Name = "vGroupBox1";
            this.vGroupBox1.Size = new Size(256, 445);
            this.vGroupBox1.TabIndex = 1;
            this.vGroupBox1.TabStop = false;
            this.vGroupBox1.Text = "Récapitulatif de la réservation";
            this.vToolTip.SetToolTip(this.vGroupBox1, "");
            // 
            // vPanelRecap
            // 
            this.vPanelRecap.Controls.Add(this.vGroupBox1);
            this.vPanelRecap.Dock = DockStyle.Right;
            this.vPanelRecap.Location = new Point(386, 0);
            this.vPanelRecap.Name = "vPanelRecap";
            this.vPanelRecap.Size = new Size(270, 462);
            this.vPanelRecap.TabIndex = 3;
            this.vToolTip.SetToolTip(this.vPanelRecap, "");
            // 
            // vPanel2
            // 
            this.vPanel2.Controls.Add(this.resaCheckListArtControl1);
            this.vPanel2.Dock = DockStyle.Fill;
            this.vPanel2.Location = new Point(0, 0);
            this.vPanel2.Name = "vPanel2";
            this.vPanel2.Size = new Size(386, 462);
            this.vPanel2.TabIndex = 4;
            this.vToolTip.SetToolTip(this.vPanel2, "");
            // 
            // vPanel1
            // 
            this.vPanel1.Controls.Add(this.vButtonTemplate1);
            this.vPanel1.Controls.Add(this.vButtonBonResa);
            this.vPanel1.Dock = DockStyle.Bottom;
            this.vPanel1.Location = new Point(0, 462);
            this.vPanel1.Name = "vPanel1";
            this.vPanel1.Size = new Size(656, 45);
            this.vPanel1.TabIndex = 5;
            this.vToolTip.SetToolTip(this.vPanel1, "");
            // 
            // vButtonTemplate1
            // 
            this.vButtonTemplate1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.vButtonTemplate1.ButtonTemplate = VButtonTemplateType.Annuler;
            this.vButtonTemplate1.DialogResult = DialogResult.Cancel;
            this.vButtonTemplate1.IconSize = 32;
            this.vButtonTemplate1.Image = null;
            this.vButtonTemplate1.ImageAlign = ContentAlignment.MiddleLeft;
            this.vButtonTemplate1.ImageFromIconPack = "Annuler";
            this.vButtonTemplate1.Location = new Point(572, 10);
            this.vButtonTemplate1.MultiLineLabel = true;
            this.vButtonTemplate1.Name = "vButtonTemplate1";
            this.vButtonTemplate1.Size = new Size(75, 23);
            this.vButtonTemplate1.TabIndex = 1;
            this.vButtonTemplate1.Text = "&Annuler";
            this.vToolTip.SetToolTip(this.vButtonTemplate1, "Annule la modification des données et revient aux valeurs précédentes");
            this.vButtonTemplate1.UseVisualStyleBackColor = true;
            this.vButtonTemplate1.Click += new EventHandler(this.vButtonTemplate1_Click);
            // 
            // vButtonBonResa
            // 
            this.vButtonBonResa.IconSize = 32;
            this.vButtonBonResa.ImageAlign = ContentAlignment.MiddleLeft;
            this.vButtonBonResa.ImageFromIconPack = "imprimer";
            this.vButtonBonResa.Location = new Point(8, 10);
            this.vButtonBonResa.MultiLineLabel = true;
            this.vButtonBonResa.Name = "vButtonBonResa";
            this.vButtonBonResa.Size = new Size(141, 23);
            this.vButtonBonResa.TabIndex = 0;
            this.vButtonBonResa.Text = "Bon de réservation";
            this.vToolTip.SetToolTip(this.vButtonBonResa, "");
            this.vButtonBonResa.UseVisualStyleBackColor = true;
            this.vButtonBonResa.Click += new EventHandler(this.vButtonBonResa_Click);
            // 
            // bStyle1
            // 
            this.bStyle1.BackColor = Color.White;
            this.bStyle1.CadreColor = Color.Black;
            this.bStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bStyle1.ForeColor = SystemColors.ControlText;
            this.bStyle1.IconPackImg = null;
            this.bStyle1.IconSize = 32;
            this.bStyle1.SelectBackColor = SystemColors.Highlight;
            this.bStyle1.SelectFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bStyle1.SelectForeColor = SystemColors.ControlText;
            // 
            // bStyle2
            // 
            this.bStyle2.BackColor = Color.White;
            this.bStyle2.CadreColor = Color.Black;
            this.bStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bStyle2.ForeColor = SystemColors.ControlText;
            this.bStyle2.IconPackImg = "Annuler";
            this.bStyle2.IconSize = 32;
            this.bStyle2.SelectBackColor = SystemColors.Highlight;
            this.bStyle2.SelectFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bStyle2.SelectForeColor = SystemColors.ControlText;
            // 
            // bStyle3
            // 
            this.bStyle3.BackColor = Color.White;
            this.bStyle3.CadreColor = Color.Black;
            this.bStyle3.FixFont = true;
            this.bStyle3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bStyle3.ForeColor = SystemColors.ControlText;
            this.bStyle3.IconPackImg = "Ok";
            this.bStyle3.IconSize = 32;
            this.bStyle3.SelectBackColor = SystemColors.Highlight;
            this.bStyle3.SelectFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.bStyle3.SelectForeColor = SystemColors.ControlText;
            // 
            // resaCheckListArtControl1
            // 
            this.resaCheckListArtControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.resaCheckListArtControl1.Enabled = false;
            this.resaCheckListArtControl1.Location = new Point(8, 8);
            this.resaCheckListArtControl1.Name = "resaCheckListArtControl1";
            this.resaCheckListArtControl1.Size = new Size(367, 445);
            this.resaCheckListArtControl1.TabIndex = 2;
            this.vToolTip.SetToolTip(this.resaCheckListArtControl1, "");
            // 
            // ResaCheckList
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(656, 507);
            this.Controls.Add(this.vPanel2);
            this.Controls.Add(this.vPanelRecap);
            this.Controls.Add(this.vPanel1);
            this.MinimumSize = new Size(600, 400);
            this.Name = "ResaCheckList";
            this.Text = "Vérification de la réservation";
            this.vToolTip.SetToolTip(this, "");
            this.vGroupBox1.ResumeLayout(false);
            this.vPanelRecap.ResumeLayout(false);
            this.vPanel2.ResumeLayout(false);
            this.vPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// One per remaining unit. Distinct instances keep rows apart even when several units share
        /// the same Detail.
        /// </summary>
        private class State
        {
            public piu_iCatalog.GestionCdes.DetailLigneCommandeClient Detail;
            /// <summary>
            /// Set by the Action handler to the last outcome chosen for this unit.
            /// </summary>
            public ResaCheckListArtControl.Choix Choix;

            public State(piu_iCatalog.GestionCdes.DetailLigneCommandeClient detcdecli)
            {
                this.Detail = detcdecli;
            }
        }
    }
}
