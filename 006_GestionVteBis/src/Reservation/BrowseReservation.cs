/*
 * Shows a customer order's detail lines in a grid, with catalog attributes attached to each line.
 * Load records the order and the detail line to preselect, then gathers the NoCritmod keys not yet
 * in the _DicModele cache. Only those keys are fetched, in a background query that fills the
 * cache. Once the cache is ready, _GenerationListDonnee builds one DonneeReservation per detail
 * line and refreshes the grid. The row callbacks hide zero-quantity rows and map fields to
 * columns. The selection handler sets the metric system and sizes on the quantity and price input
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Listes;
using RepCommon;
using TemplateObjet;
using DesignProgress;
using RepGestionSQL;
using LienSGBDM;
using piu_iCatalog.GestionCdes;
using AvTextBox;

namespace GestionVteBis.Reservation
{

	internal class BrowseReservation : BrowseMem<DonneeReservation>

	{

		/// <summary>
		/// Catalog attributes for one NoCritmod; the empty strings and sizes of 1 remain when the
		/// query returns no row for a key.
		/// </summary>
		private class _Modele
		{
			public string Cat1 = "";
			public string Cat2 = "";
			public string Cat3 = "";
			public string Cat4 = "";
			public string Marque = "";
			public string RFS = "";
			public string LibRFS = "";
			public string Collection = "";
			public string No_CritMod = "";
			public string No_Modele = "";
			public int tailleenvente = 1;
			public int tailleenachat = 1;
			public SystemeMetrique SystemeMetrique;
			public int? coderef = null;
			public int? ccoderef = null;
		}

		/// <summary>
		/// Keyed by NoCritmod and kept across Load calls, so each key is queried once unless its
		/// query failed.
		/// </summary>
		private Dictionary<string, _Modele> _DicModele = new Dictionary<string, BrowseReservation._Modele>();

		/// <summary>
		/// Detail line to select after the list is rebuilt; it is compared by reference in the row
		/// callback.
		/// </summary>
		private DetailLigneCommandeClient _DetailLigneCommandeClient;
		private CommandeClient _CommandeClient;

		private AvRControlQte _AvRControlQte = new AvRControlQte();

		//Gestion des décimales
		internal AvRControlMonetaire _AvRControlMonetairePv = new AvRControlMonetaire();

		public BrowseReservation()
		{
			Liste = new List<DonneeReservation>();

			// A row whose quantity is 0 is not displayed.
			this.ControleLigneParLigne += (List<DonneeReservation> Liste, DonneeReservation DonneeDansListe, ref bool AfficherLigne) =>
				{
					if (DonneeDansListe.Qte == 0)
					{
						AfficherLigne = false;
					}
				};

			// Fills the columns of one grid row in a fixed order; the slot after the last visible
			// column holds the DonneeReservation itself.
			this.AppelLigneParLigne += (Liste, DonneeDansListe, Ligne) =>
				{
					Ligne.data[0].donnee = new object[]{
						DonneeDansListe.Code_Modele,
						DonneeDansListe.Niveau1, 
						DonneeDansListe.Niveau2, 
						DonneeDansListe.Niveau3, 
						DonneeDansListe.Niveau4
					};

					Ligne.data[1].donnee = DonneeDansListe.Taille;

					// The quantity cell pairs the raw Qte with a display string, converted from
					// the sale size to the purchase size under the line's metric system.
					Ligne.data[2].donnee = new object[] { 
							DonneeDansListe.Qte, 
							RepCommon.ConvertionMetrique.AfficheQte(DonneeDansListe.SystemeMetrique, RepCommon.ConvertionMetrique.Convert(DonneeDansListe.Qte, DonneeDansListe.tailleenvente, DonneeDansListe.tailleenachat), DonneeDansListe.tailleenachat)
					};

					Ligne.data[3].donnee = new object[] { DonneeDansListe.Pvu, "" };
					// The line total is truncated, not rounded: Pv 3.335 times Qte 3 gives 10.005,
					// which shows as 10.00 with two decimals.
					Ligne.data[4].donnee = new object[] { _RoundTruncate(DonneeDansListe.Pv * DonneeDansListe.Qte), "" };

					// DateTime.MinValue means no date, so the cell is left empty.
					if (DonneeDansListe.DatePre != DateTime.MinValue)
					{
						Ligne.data[5].donnee = DonneeDansListe.DatePre;
					}
					else
					{
						Ligne.data[5].donnee = null;
					}

					Ligne.data[6].donnee = new object[]{
						DonneeDansListe.RFS,
						DonneeDansListe.LibRFS
					};

					Ligne.data[7].donnee = DonneeDansListe.Marque;

					Ligne.data[8].donnee = DonneeDansListe.Cat1;

					Ligne.data[9].donnee = DonneeDansListe.Cat2;

					Ligne.data[10].donnee = DonneeDansListe.Cat3;

					Ligne.data[11].donnee = DonneeDansListe.Cat4;

					Ligne.data[12].donnee = DonneeDansListe.Collection;

					Ligne.data[13].donnee = new object[]{
					DonneeDansListe.coderef,
					DonneeDansListe.ccoderef
					};

					Ligne.data[this.Columns.Count].donnee = DonneeDansListe;

					// When this row wraps the detail line passed to Load, its index becomes the
					// selection.
					if (_DetailLigneCommandeClient == DonneeDansListe.DetailLigneCommandeClient)
						this._Selected = Liste.IndexOf(DonneeDansListe);
				};

			this.SelectedIndexChanged += (object sender, EventArgs e) =>
			{
				// The quantity control converts from and to the sale size, while the price control
				// converts from the purchase size to the sale size.
				if (SelectValide() == true)
				{
					DonneeReservation dataSelect = (DonneeReservation)this.GetChampDeReference(this.Selected);
					this._AvRControlQte.SystemeMetrique = dataSelect.SystemeMetrique;
					this._AvRControlQte.Taille = dataSelect.tailleenvente;
					this._AvRControlQte.TailleConvert = dataSelect.tailleenvente;

					//Gestion des décimales
					this._AvRControlMonetairePv.SystemeMetrique = dataSelect.SystemeMetrique;
					this._AvRControlMonetairePv.Taille = dataSelect.tailleenachat;
					this._AvRControlMonetairePv.TailleConvert = dataSelect.tailleenvente;
				}
			};

			this.ControlSaisies.Add(this._AvRControlMonetairePv);
			this.ControlSaisies.Add(this._AvRControlQte);
			//Gestion des décimales
			this.ControlSaisies.Add(new AvRControlDate());
		}

		//Gestion des décimales
		internal decimal _RoundTruncate(decimal valeur)
		{
			// With TailleDecimal 2 the coefficient is 100, so 12.349 becomes 1234.9, then 1234,
			// then 12.34; negative values are truncated toward zero.
			decimal DecimalCoef = (decimal)Math.Pow(10D, Parametre.CurrentUser.Params.LocalComportement.TailleDecimal);
			return Math.Truncate(valeur * DecimalCoef) / DecimalCoef;
		}

		public void Load(CommandeClient CommandeClient, DetailLigneCommandeClient dCommandClient)
		{
			this._DetailLigneCommandeClient = dCommandClient;
			this._CommandeClient = CommandeClient;

			List<string> listcritmod = new List<string>();

			// ContainsKey skips keys already cached and keys repeated on several lines, so
			// listcritmod holds only keys that are new and distinct.
			foreach (LigneCommandeClient l in CommandeClient)
			{
				if (!this._DicModele.ContainsKey(l.Produit.NoCritmod))
				{
					this._DicModele.Add(l.Produit.NoCritmod, new _Modele());
					listcritmod.Add(l.Produit.NoCritmod);
				}
			}

			if (listcritmod.Count > 0)
			{



				DesignProgress.Traitment Traitment = new DesignProgress.Traitment();

				// Runs inside the Traitment and fills the cache entries created above for the keys
				// in listcritmod.
				Traitment.TraitmentProc += (DesignProgress.Traitment Source, ProgressStats Stats) =>
					{
						StringBuilder strSql = new StringBuilder();

						// Reader indexes 0 to 14 follow this column order; index 10, m.unite, is
						// cast to SystemeMetrique.
						strSql.Append("SELECT DISTINCT c.no_critmod, m.no_modele, c1.libelle, c2.libelle, c3.libelle, c4.libelle, ma.nom, sf.code_rfs, sf.libelle, co.libelle, m.unite, m.tailleenvente, m.tailleenachat, m.coderef, c.coderef ");
						strSql.Append("FROM critmod AS c ");
						strSql.Append("LEFT JOIN modele AS m ON(m.no_modele = c.no_modele)");
						strSql.Append("LEFT JOIN categorie1 AS c1 ON(c1.no_categorie1 = m.no_categorie1) ");
						strSql.Append("LEFT JOIN categorie2 AS c2 ON(c2.no_categorie2 = m.no_categorie2) ");
						strSql.Append("LEFT JOIN categorie3 AS c3 ON(c3.no_categorie3 = m.no_categorie3) ");
						strSql.Append("LEFT JOIN categorie4 AS c4 ON(c4.no_categorie4 = m.no_categorie4) ");
						strSql.Append("LEFT JOIN marque AS ma ON(ma.no_marque = m.no_marque) ");
						strSql.Append("LEFT JOIN sous_famille AS sf ON(sf.no_sous_famille = m.no_sous_famille) ");
						strSql.Append("LEFT JOIN collection AS co ON(co.no_collection = c.no_collection) ");
						strSql.AppendFormat("WHERE c.no_critmod IN({0})", StringSQL.GenerationIN(listcritmod));

						SQLDirectReader SqlDirectReader = new SQLDirectReader(SGBDM.ListeConnexions, strSql.ToString());

						SqlDirectReader.DatasTraitment += (Reader, SqlDataResult) =>
							{
								while (SqlDataResult.DataReader.Read())
								{
									// Checked on each row so that a cancel request stops the read.
									Reader.CancelCheck();

									// The WHERE clause limits rows to keys in listcritmod, and
									// each of those keys was added to the dictionary before the
									// query ran.
									_Modele modele = this._DicModele[SqlDataResult.DataReader.GetString(0)];
									modele.No_CritMod = SqlDataResult.DataReader.GetString(0);
									modele.No_Modele = SqlDataResult.DataReader.GetString(1);
									modele.Cat1 = SqlDataResult.DataReader.GetString(2);
									modele.Cat2 = SqlDataResult.DataReader.GetString(3);
									modele.Cat3 = SqlDataResult.DataReader.GetString(4);
									modele.Cat4 = SqlDataResult.DataReader.GetString(5);
									modele.Marque = SqlDataResult.DataReader.GetString(6);
									modele.RFS = SqlDataResult.DataReader.GetString(7);
									modele.LibRFS = SqlDataResult.DataReader.GetString(8);
									modele.Collection = SqlDataResult.DataReader.GetString(9);
									modele.SystemeMetrique = (SystemeMetrique)SqlDataResult.DataReader.GetInt32(10);
									modele.tailleenvente = SqlDataResult.DataReader.GetInt32(11);
									modele.tailleenachat = SqlDataResult.DataReader.GetInt32(12);
									// Both reference codes stay null when the column is DBNull.
									if (!SqlDataResult.DataReader.IsDBNull(13)) modele.coderef = SqlDataResult.DataReader.GetInt32(13);
									if (!SqlDataResult.DataReader.IsDBNull(14)) modele.ccoderef = SqlDataResult.DataReader.GetInt32(14);
								}
							};

						SqlDirectReader.Execute(Source);
					};

				// On success the rows are built. On error the keys added by this call are removed,
				// so a later Load queries them again instead of using the blank defaults.
				Traitment.TraitmentComplete += (DesignProgress.Traitment Source, Exception Error, ref bool ExceptionHandled) =>
					{
						if (Error == null)
						{
							this._GenerationListDonnee();
						}
						else
						{
							foreach (string k in listcritmod)
								this._DicModele.Remove(k);
						}
					};

				// The list is built in the completion callback, so when a query is needed Load
				// returns before Liste is filled.
				Traitment.BeginExecute(this.FindForm());
			}
			else
			{
				// All keys are already cached, so the list is built at once.
				this._GenerationListDonnee();
			}
		}

		private void _GenerationListDonnee()
		{
			List<DonneeReservation> list = new List<DonneeReservation>();

			foreach (LigneCommandeClient l in this._CommandeClient)
			{
				List<DetailLigneCommandeClient> listdlc = new List<DetailLigneCommandeClient>();
				foreach (DetailLigneCommandeClient dlc in l)
				{
					// A fully cancelled detail line gets no row.
					if (dlc.Qte_annul == dlc.Qte_cde)
					{
						//Je vérifie que l'annulation est pas une sortie magasin
						if (dlc.NoDetail == "")
							//Default fiche 348 - Je dois pas impacter la ligne commande avec les annulation si il y a des sorties magasin
							listdlc.Add(dlc);
						continue;
					}

					DonneeReservation d = new DonneeReservation();
					d.DetailLigneCommandeClient = dlc;
					d.LigneCommandeClient = l;
					// The indexer requires the key to be present; Load adds every product's
					// NoCritmod before the list is built.
					d.Cat1 = this._DicModele[l.Produit.NoCritmod].Cat1;
					d.Cat2 = this._DicModele[l.Produit.NoCritmod].Cat2;
					d.Cat3 = this._DicModele[l.Produit.NoCritmod].Cat3;
					d.Cat4 = this._DicModele[l.Produit.NoCritmod].Cat4;
					d.Code_Modele = l.Produit.CodeModele;
					d.Collection = this._DicModele[l.Produit.NoCritmod].Collection;
					d.DatePre = dlc.Date_Pre;
					d.LibRFS = this._DicModele[l.Produit.NoCritmod].LibRFS;
					d.Marque = this._DicModele[l.Produit.NoCritmod].Marque;
					d.Niveau1 = l.Produit.Niv1Libelle;
					d.Niveau2 = l.Produit.Niv2Libelle;
					d.Niveau3 = l.Produit.Niv3Libelle;
					d.Niveau4 = l.Produit.Niv4Libelle;
					d.No_CritMod = l.Produit.NoCritmod;
					d.No_DetRes = dlc.NoDetail;
					d.No_LibTaille = dlc.Taille.NoLibTaille;
					d.No_Modele = this._DicModele[l.Produit.NoCritmod].No_Modele;
					d.SystemeMetrique = this._DicModele[l.Produit.NoCritmod].SystemeMetrique;
					d.tailleenvente = this._DicModele[l.Produit.NoCritmod].tailleenvente;
					d.tailleenachat = this._DicModele[l.Produit.NoCritmod].tailleenachat;

					// A reservation shows the ordered quantity; other order types show the
					// remaining quantity.
					if (this._CommandeClient.CdeClient == TypeCdeClient.Reservation)
					{
						d.Qte = dlc.Qte_cde;
					}
					else
					{
						d.Qte = dlc.Qte_restante;
					}

					// Pvu fills the unit price column and Pv is used for the line total.
					d.Pvu = dlc.PvuttcNormal;
					d.Pv = dlc.Pvuttc;
					d.RFS = this._DicModele[l.Produit.NoCritmod].RFS;
					d.Taille = dlc.Taille.Libelle;
					d.coderef = this._DicModele[l.Produit.NoCritmod].coderef;
					d.ccoderef = this._DicModele[l.Produit.NoCritmod].ccoderef;

					list.Add(d);
				}
			}
			// The new list replaces Liste, and GeneListeNonThread redraws the grid through the row
			// callbacks.
			this.Liste = list;
			this.GeneListeNonThread();
		}
	}

	/// <summary>
	/// One displayed row: catalog text from the cache, plus values and references taken from the
	/// order line and detail line.
	/// </summary>
	class DonneeReservation
	{
		public string Code_Modele = "";
		//Les Gestion des categories.
		public string Niveau1 = "";
		public string Niveau2 = "";
		public string Niveau3 = "";
		public string Niveau4 = "";
		//Les code pour récuperations des valeur !!
		public string Cat1 = "";
		public string Cat2 = "";
		public string Cat3 = "";
		public string Cat4 = "";
		public string Marque = "";
		public string RFS = "";
		public string LibRFS = "";
		public string Collection = "";
		public int Qte = 0;
		//Rajout décimal
		public decimal Pv = 0;
		public decimal Pvu = 0;
		public string Taille = "";
		public RepCommon.SystemeMetrique SystemeMetrique;
		/// <summary>
		/// MinValue marks the absence of a date.
		/// </summary>
		public DateTime DatePre = DateTime.MinValue;
		public DetailLigneCommandeClient DetailLigneCommandeClient;
		public LigneCommandeClient LigneCommandeClient;
		public string No_LibTaille = "";
		public string No_CritMod = "";
		public string No_Modele = "";
		public string No_DetRes = "";
		/// <summary>
		/// These sizes feed the quantity conversion and the input controls; 1 applies when the
		/// cache entry was never filled.
		/// </summary>
		public int tailleenvente = 1;
		public int tailleenachat = 1;
		public int? coderef = null;
		public int? ccoderef = null;
	}
}
