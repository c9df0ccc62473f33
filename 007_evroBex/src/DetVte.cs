/*
 * Wraps one sale-detail row of a debit in the nested DetVte class. The row is a TClassTable
 * addressed by column name, and DetVte's properties read and write it while keeping derived
 * columns in step. Setting PVS rewrites pvt or pvtht from QT_Vte and then calls
 * CalCulSurModification. SetSolde turns a percentage into a new PVS and Statut, then calls
 * ValidePromo on the owning MetierDebit. The prepaid-card methods link a line to a MetierCPCarte
 * and a new "rpp" ModReg. The Ref_* classes declare the table tree under ligvte and the default
 * values read for each column.
 */
using System;
using System.Collections.Generic;

using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier;
using RepMetier.Controle;

using ralrifen_Clients;
using ralrifen_GestionStock;
using QueVeuxTu = ralrifen_GestionStock.QueVeuxTu;
using ralrifen_GestionStock.Metier.Vente;
using ralrifen_Systeme;

using static RepCommon.TypeRW;
using static RepCommon.StatutVte;

using static RepMetier.TRefTable;

using static evroBex.MetierDebit;

namespace evroBex
{
	public partial class MetierDebit
	{
		#region DetVte

		#region DetVte

		public partial class DetVte : MetierData
		{
			#region "Construction"
			/// <summary>
			/// Keeps the owning MetierDebit, which supplies parameters, the sale day and the shop,
			/// and the row itself; the base class receives the same row.
			/// </summary>
			internal DetVte(MetierDebit MetierDebit, TClassTable DetVte)
				: base(DetVte)
			{
				_MetierDebit = MetierDebit;
				_DetVte = DetVte;
			}

			/// <summary>
			/// Cuts rather than rounds to TailleDecimal places. With TailleDecimal 2, Max is 100,
			/// so 12.349 becomes 1234.9, is truncated to 1234 and comes back as 12.34. Negative
			/// values truncate toward zero, so -12.349 gives -12.34.
			/// </summary>
			private decimal _RoundTruncate(decimal valeur)
			{
				var Max = (decimal)Math.Pow(10, _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
				return Math.Truncate(valeur * Max) / Max;
			}

			#endregion "Construction"

			#region "Methodes"

			#region Méthodes qui être dans la DetVte
			#region Defectueux

			/// <summary>
			/// MessageDefectueux never returns null, so this is true only for a non-empty message.
			/// </summary>
			public bool IsMessageDefectueux => MessageDefectueux != null && MessageDefectueux != "";

			public string MessageDefectueux
			{
				get
				{
					// A null column is replaced by an empty string in the row itself, so reading
					// the property also writes to the row.
					if (_DetVte["messagedefectueux"] == null) _DetVte["messagedefectueux"] = "";
					return (string)_DetVte["messagedefectueux"];
				}
				set
				{
					_DetVte["messagedefectueux"] = value;
				}
			}

			public bool Defectueux
			{
				get
				{
					return (bool)_DetVte["defectueux"];
				}
				set
				{
					_DetVte["defectueux"] = value;
				}
			}

			#endregion

			public decimal PourcentageDeRemiseArticle
			{
				get
				{
					// Discount fraction from PVT against PV times QT_Vte, both truncated and taken
					// as absolute values. PV 20, QT_Vte 2 and PVT 30 give 1 - 30/40 = 0.25. The
					// result is 0 when PV * QT_Vte is zero, which avoids a division by zero.
					return PV * QT_Vte != 0 ? 1 - _RoundTruncate(Math.Abs(PVT)) / Math.Abs(_RoundTruncate(PV * QT_Vte)) : 0;
				}
			}

			public decimal PVSD
			{
				get
				{
					decimal value = 0m;
					// Stays 0 when the shop has no MonnaiesSDMagasin; otherwise PVTSaisie is
					// converted from MonnaiesMagasin at TailleDecimal places.
					if (_MetierDebit._MetierJourneeVente.MonnaiesSDMagasin != null)
					{
						value = _MetierDebit._MetierJourneeVente.MonnaiesSDMagasin.ToConvert(PVTSaisie, _MetierDebit._MetierJourneeVente.MonnaiesMagasin, _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
					}
					return value;
				}
			}

			public decimal P100Solde
			{
				get
				{
					// Same fraction as PourcentageDeRemiseArticle, but built from the entered
					// prices. PVUSaisie 10, QT_Vte 3 and PVTSaisie 24 give 1 - 24/30 = 0.2. The
					// quotient is taken as an absolute value, so the sign of the quantity does not
					// change the result.
					return _RoundTruncate(PVUSaisie * QT_Vte) != 0 ? 1 - Math.Abs(PVTSaisie / (_RoundTruncate(PVUSaisie * QT_Vte))) : 0;
				}
			}

			public bool IsSoldeOrPromo
			{
				get
				{
					// True when the stored total is smaller in magnitude than the truncated unit
					// price times quantity. When GetMagasinEnPvht is true, PvUHT is compared with
					// pvtht; otherwise PV is compared with pvt.
					if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
					{
						return Math.Abs(_RoundTruncate(PvUHT * QT_Vte)) > Math.Abs((decimal)_DetVte["pvtht"]);
					}
					return Math.Abs(_RoundTruncate(PV * QT_Vte)) > Math.Abs((decimal)_DetVte["pvt"]);
				}
			}

			public decimal PVHS
			{
				get
				{
					// Truncated product: QT_Vte 3 and PVUSaisie 9.999 with TailleDecimal 2 give
					// 29.99.
					return _RoundTruncate(QT_Vte * PVUSaisie);
				}
			}

			public decimal PVS
			{
				get
				{
					// Falls back to pvuht or pv when no pvs has been set, so a line without a
					// reduction reports its unit price.
					if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
					{
						if (_DetVte["pvs"] != null)
						{
							return (decimal)_DetVte["pvs"];
						}
						return (decimal)_DetVte["pvuht"];
					}
					else
					{
						if (_DetVte["pvs"] != null)
						{
							return (decimal)_DetVte["pvs"];
						}
						return (decimal)_DetVte["pv"];
					}
				}
				set
				{
					// Acts only on a real change, so repeating the same value does not rerun
					// CalCulSurModification.
					if (PVS != value)
					{
						// pvs is always stored as a positive amount; the total below takes its
						// sign from QT_Vte.
						_DetVte["pvs"] = Math.Abs(value);
						if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
						{
							// Re-derives the total from the new PVS: PVS 7.5 and QT_Vte 3 give
							// pvtht 22.5.
							_DetVte["pvtht"] = _RoundTruncate(PVS * QT_Vte);

							// A PVS equal to the unit price means no reduction, so Statut returns
							// to 0. Any other value leaves Statut for the caller to set, as
							// SetSolde does.
							if (PvUHT == PVS) Statut = 0;
						}
						else
						{
							_DetVte["pvt"] = _RoundTruncate(PVS * QT_Vte);
							if (PV == PVS) Statut = 0;
						}

						CalCulSurModification(true);
					}
				}
			}

			public decimal PVTHT_Reel
			{
				get
				{
					if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
					{
						// RemiseAutoArticle is subtracted only when GetMagasinEnPvht is true;
						// otherwise pvtht is returned as stored.
						return (decimal)_DetVte["pvtht"] - RemiseAutoArticle;
					}
					return (decimal)_DetVte["pvtht"];
				}
				set
				{
					// The setter does nothing unless GetMagasinEnPvht is true and the value
					// differs from the stored pvtht.
					if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
					{
						if ((decimal)_DetVte["pvtht"] != value)
						{
							value = _RoundTruncate(value);

							// A zero quantity is forced to 1 so the divisions by QT_Vte below
							// cannot divide by zero.
							if (QT_Vte == 0) QT_Vte = 1;



							// Without a critmod key, PvUHT is raised to value / QT_Vte when it is
							// 0 or lower than that. For example, value 30 over QT_Vte 2 lifts a
							// PvUHT of 12 to 15.
							if (!IsCritMod)
							{
								if (PvUHT == 0 || Math.Abs(value / QT_Vte) > PvUHT) PvUHT = Math.Abs(value / QT_Vte);
							}
							// With a critmod key, PvUHT is replaced only when PV is zero.
							if (IsCritMod && PV == 0) PvUHT = Math.Abs(value / QT_Vte);

							// Stores the magnitude of value with the sign of QT_Vte: value 30 and
							// QT_Vte -2 give -30.
							_DetVte["pvtht"] = Math.Abs(value) * QT_Vte / Math.Abs(QT_Vte);

							// SetSolde rewrites pvs, and through PVS also pvtht, from the computed
							// percentage. When that percentage is non-zero, pvtht is then written
							// again from value.
							SetSolde(PourcentageDeRemiseArticle);

							if (PourcentageDeRemiseArticle != 0) _DetVte["pvtht"] = Math.Abs(value) * QT_Vte / Math.Abs(QT_Vte); ;
							CalCulSurModification(true);
						}
					}
				}
			}

			public decimal? PAMP
			{
				get
				{
					return (decimal)_DetVte["pamp"];
				}
				set
				{
					// Writes are ignored unless GetLigVteExterieur on the owning debit is true;
					// Maj and Taxe1 use the same gate.
					if (_MetierDebit.GetLigVteExterieur()) _DetVte["pamp"] = value;
				}
			}

			public OpMaj Maj
			{
				get
				{
					return (OpMaj)_DetVte["maj"];
				}
				set
				{
					if (_MetierDebit.GetLigVteExterieur()) _DetVte["maj"] = (int)value;
				}
			}

			internal void Clone()
			{
				// Sets maj and qteres directly on the row, without the GetLigVteExterieur gate
				// that the Maj setter applies.
				_DetVte["maj"] = 0;
				_DetVte["qteres"] = 0;
			}

			/// <summary>
			/// An integer column holding several values: bit 1 (value 2) is VenteEnPoint and bits 8
			/// to 15 are GroupeEdit.
			/// </summary>
			int _Flag
			{
				get
				{
					return (int)_DetVte["flag"];
				}
			}

			decimal Taxe2
			{
				get
				{
					return (decimal)_DetVte["taxe2"];
				}
			}

			public decimal Taxe1
			{
				get
				{
					return (decimal)_DetVte["taxe1"];
				}

				set
				{
					if (_MetierDebit.GetLigVteExterieur())
					{
						// taxe1 and taxe1_1 receive the same value on every write through this
						// setter, and then the line is recomputed.
						_DetVte["taxe1"] = value;
						_DetVte["taxe1_1"] = value;
						CalCulSurModification(true);
					}
				}
			}

			public decimal Taxe1_1
			{
				get
				{
					return (decimal)_DetVte["taxe1_1"];
				}
			}

			public decimal Taxe1_2
			{
				get
				{
					return (decimal)_DetVte["taxe1_2"];
				}
			}

			public byte GroupeEdit
			{
				get
				{
					// Reads bits 8 to 15: a flag of 0x0302 gives GroupeEdit 3 while bit 1 stays
					// for VenteEnPoint.
					return (byte)((_Flag >> 8) & 0xFF);
				}
				set
				{
					// The mask 0x7FFF00FF also drops the top bit. With flag 0x0302 and value 5,
					// the result is 0x0502.
					if (GroupeEdit != value)
					{
						// vider les bits 8 à 15 avant d'y placer la valeur
						_DetVte["flag"] = ((_Flag & 0x7FFF00FF) + (int)(value << 8));
					}
				}
			}

			/// <summary>
			/// True when code is empty, null or the literal "%nil%".
			/// </summary>
			public bool IsVteRFS => (string)_DetVte["code"] == "" || (string)_DetVte["code"] == null || (string)_DetVte["code"] == "%nil%";
			/// <summary>
			/// Depends on whether the critmod sub-table of the row has its primary key set.
			/// </summary>
			public bool IsCritMod => _DetVte.GetTable("critmod").IsPrimaryKey;

			StatutVte _OldStatutVte
			{
				// Holds the last non-Normal Statut, with a null column reading as Normal;
				// GetAutoStatut reuses it.
				get => _DetVte["oldstatutvte"] == null ? Normal : (StatutVte)_DetVte["oldstatutvte"];
				set => _DetVte["oldstatutvte"] = value;
			}

			/// <summary>
			/// 0=Normal
			/// 1= Solde
			/// 2= Promotion
			/// </summary>
			public StatutVte Statut
			{
				get
				{
					// A non-zero RemiseAutoArticle makes the line report Promotion whatever
					// statutvte holds.
					if (RemiseAutoArticle != 0) return Promotion;
					return (StatutVte)_DetVte["statutvte"];
				}
				set
				{
					// Compares with the stored statutvte rather than the getter, so a Promotion
					// forced by RemiseAutoArticle does not stop another value from being written.
					if ((StatutVte)_DetVte["statutvte"] != value)
					{
						_DetVte["statutvte"] = (int)value;
						// Setting Normal leaves _OldStatutVte untouched, so a later GetAutoStatut
						// can return the previous status.
						if ((StatutVte)_DetVte["statutvte"] != Normal)
							_OldStatutVte = (StatutVte)_DetVte["statutvte"];
					}
				}
			}

			/// <summary>
			/// heure de saisie de la ligne de la vente
			/// </summary>
			public DateTime Heure
			{
				get { return (DateTime)_DetVte["heure"]; }
				internal set { _DetVte["heure"] = value; }
			}

			public bool VenteEnPoint
			{
				get => ((int)_DetVte["flag"] & 2) == 2;
				set
				{
					if (VenteEnPoint != value)
					{
						// Clears bit 1 with the mask 0x7FFFFFFD, which also drops bit 31, then
						// adds 2 when switching on.
						_DetVte["flag"] = ((int)_DetVte["flag"] & 0x7FFFFFFD) +
							(value ? 2 : 0);
						// Only switching on does the points work: points are PVUSaisie rounded up
						// times QT_Vte, PVTSaisie is zeroed, Statut becomes enPoint and an
						// InfoCadeaux records the points and Code. PVUSaisie 12.30 with QT_Vte 2
						// gives 13 x 2 = 26 points. Switching off changes only the bit.
						if (VenteEnPoint)
						{
							PointCadeaux = _CalculPoint(PVUSaisie) * QT_Vte;
							PVTSaisie = 0;
							Statut = StatutVte.enPoint;
							InfoCadeaux = new MetierCarteClient.InfoCadeaux()
							{
								Point = PointCadeaux,
								code_barre = Code
							};
						}
					}

				}
			}
			public MetierCarteClient.InfoCadeaux InfoCadeaux
			{
				get => (MetierCarteClient.InfoCadeaux)_DetVte["infocadeaux"];
				internal set { _DetVte["infocadeaux"] = value; }
			}

			public int PointCadeaux
			{
				get => (int)_DetVte["pointcadeaux"];
				set => _DetVte["pointcadeaux"] = value;
			}

			/// <summary>
			/// Rounds positive fractions up: 12.3 gives 13 and 12 stays 12. Math.Truncate moves
			/// toward zero, so -2.5 gives -1.
			/// </summary>
			int _CalculPoint(decimal Pv)
			{
				if (Math.Truncate(Pv) == Pv) return (int)Pv;
				return (int)Math.Truncate(Pv) + 1;
			}

			/// <summary>
			/// Turns an integer percentage into the decimal SetSolde, so facteur 30 becomes 0.30;
			/// the action chooses the status passed on. ChangerPvsDetvte passes none, so
			/// GetAutoStatut decides. A zero facteur resets PVS to PVUSaisie, except for
			/// ChangerPvsDefectueux, which toggles Defectueux instead. Actions not listed do
			/// nothing.
			/// </summary>
			public void SetSolde(int facteur, QueVeuxTu.TAction Action)
			{
				switch (Action)
				{
					case QueVeuxTu.TAction.ChangerPvsDetvte:
						if (facteur == 0) PVS = PVUSaisie;
						else SetSolde(facteur / (decimal)100);
						break;
					case QueVeuxTu.TAction.ChangerPvsDetvtePromo:
						if (facteur == 0) PVS = PVUSaisie;
						else SetSolde(facteur / (decimal)100, Promotion);
						break;
					case QueVeuxTu.TAction.ChangerPvsDefectueux:
						if (facteur == 0)
						{
							Defectueux = !Defectueux;
						}
						else
						{
							// A non-zero percentage here is applied as a Promotion and always
							// marks the line defective.
							SetSolde(facteur / (decimal)100, Promotion);
							Defectueux = true;
						}
						break;
					case QueVeuxTu.TAction.ChangerPvsDetvteSoldePerso:
						if (facteur == 0) PVS = PVUSaisie;
						else SetSolde(facteur / (decimal)100, Solde);
						break;
					case QueVeuxTu.TAction.ChangerPvsDetvteCadeau:
						if (facteur == 0) PVS = PVUSaisie;
						else SetSolde(facteur / (decimal)100, enPoint);
						break;
					case QueVeuxTu.TAction.ChangerPvsDetvteSoldeAuto:
						if (facteur == 0) PVS = PVUSaisie;
						else SetSolde(facteur / (decimal)100, Promotion);
						break;
					case QueVeuxTu.TAction.ChangerPvsDetvtePoint:
						if (facteur == 0) PVS = PVUSaisie;
						else SetSolde(facteur / (decimal)100, enPoint);
						break;
				}
			}

			/// <summary>
			/// Sets PVS from PVUSaisie and P100, then sets Statut. With the default Normal, a
			/// non-zero P100 lets GetAutoStatut choose; with any other status, that status is used.
			/// A P100 of 0 always gives Normal. ValidePromo(false) on the debit runs after both are
			/// set.
			/// </summary>
			public void SetSolde(decimal P100, StatutVte StatutVte = Normal)
			{
				PVS = GetCalculSolde(PVUSaisie, P100);

				if (StatutVte == Normal)
				{
					if (P100 != 0)
						Statut = GetAutoStatut();
					else
						Statut = Normal;
				}
				else
				{
					if (P100 != 0)
						Statut = StatutVte;
					else
						Statut = Normal;
				}
				_MetierDebit.ValidePromo(false);
			}

			public decimal GetCalculSolde(decimal Pv, decimal P100) //Retourne la nouvelle PVS pour l'article Code en fonction de P100
			{
				// Negative percentages count as positive, and anything above 1 is capped at 1,
				// which gives a price of 0.
				P100 = Math.Abs(P100);
				if (P100 > 1) P100 = 1;
				if (P100 != 0)
				{
					// If Pv changes when formatted with TailleDecimal decimals and parsed back, it
					// has more decimals than that. It is then rounded to 4 places with Math.Round;
					// otherwise the day's GetArrondiSolde rounds at TailleDecimal places. Pv 10
					// and P100 0.25 give 7.5 before rounding.
					if (Convert.ToDecimal(Pv.ToString("n" + _MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal)) != Pv)
					{
						return Math.Round(Pv * (1 - P100), 4);
					}
					return _MetierDebit._MetierJourneeVente.GetArrondiSolde().Round(Pv * (1 - P100), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
				}
				return Pv;
			}

			#endregion Méthodes qui être dans la DetVte

			#region Méthodes privé

			/// <summary>
			/// A remembered non-Normal _OldStatutVte wins. Otherwise, if Statut is Normal, the
			/// result is Solde when the sale date lies on or after the ParamDateSoleDebut date and
			/// on or before the ParamDateSoleFin date, else Promotion. Any other current Statut is
			/// returned as is.
			/// </summary>
			StatutVte GetAutoStatut()
			{
				if (this._OldStatutVte != StatutVte.Normal)
					return this._OldStatutVte;
				if (Statut == StatutVte.Normal)
				{
					if (_MetierDebit._ParamsValues.GetDateTime("ParamDateSoleDebut").Date <= _MetierDebit._MetierJourneeVente.GetEntVteDateVte())
					{
						if (_MetierDebit._ParamsValues.GetDateTime("ParamDateSoleFin").Date >= _MetierDebit._MetierJourneeVente.GetEntVteDateVte())
						{
							return Solde;
						}
					}
					return Promotion;
				}
				else
				{
					return Statut;
				}
			}

			#endregion

			#region CP_Carte

			public bool IsDonneeCarteInterne => DonneeCartePrePayer != null;
			/// <summary>
			/// Retourne les données de la carte prepayée associée à cette ligne
			/// </summary>
			public DonneeCartePrePayer DonneeCartePrePayer
			{
				get => (DonneeCartePrePayer)_DetVte["donneecarteprepayer"];
				internal set { _DetVte["donneecarteprepayer"] = value; }
			}

			////Charge ou Crée une carte CP Interne appartenant a ce detvte
			public MetierCPCarte CreateOrLoadCPCarte(ContexteMetier ContexteMetier, long? No_Cp_Carte)
			{
				// With a card number, the loaded card is kept only if the line's critmod has a
				// parameter entry whose IsMagasin accepts the sale's shop; otherwise null is
				// returned. Without a number, GetCPCarte returns the existing card or a new one.
				if (No_Cp_Carte.HasValue)
				{
					var metiercpcarte = MetierCPCarte.LoadFromCPCarte(ContexteMetier, No_Cp_Carte.Value);
					//vérifie que la carte n'existe pas d'une mauvaise base
					long critMod = GetNoCritMod().Value;
					if (this._MetierDebit.MetierJourneeVente._DicCritModParam.ContainsKey(critMod) &&
						this._MetierDebit.MetierJourneeVente._DicCritModParam[critMod].IsMagasin(this._MetierDebit.MetierJourneeVente.GetEntVteNoMagasin()))
					{
						return CPCarteInitModReg(metiercpcarte);
					}
					return null;
				}
				return GetCPCarte();
			}

			//charge ou Crée une carte CP Interne appartenant a ce detvte
			public MetierCPCarte GetCPCarte()
			{
				// Runs under a lock on this line object, the same lock IsCPCarte takes.
				lock (this)
				{
					// A line already linked to a card returns that card, so repeated calls do not
					// add another ModReg.
					if (DonneeCartePrePayer != null)
					{
						return DonneeCartePrePayer.MetierCPCarte;
					}

					// A new card needs a positive quantity, an article line and an accepted
					// critmod parameter. Its value is PVUSaisie, its issue date is the sale date,
					// and a member number is added when the debit has a member.
					if (QT_Vte > 0 && IsArticle())
					{
						long critMod = GetNoCritMod().Value;
						if (this._MetierDebit.MetierJourneeVente._DicCritModParam.ContainsKey(critMod) &&
							this._MetierDebit.MetierJourneeVente._DicCritModParam[critMod].IsMagasin(this._MetierDebit.MetierJourneeVente.GetEntVteNoMagasin()))
						{
							MetierCPCarte metiercpcarte = new MetierCPCarte();
							metiercpcarte.SetMetierCPParam(this._MetierDebit.MetierJourneeVente._DicCritModParam[critMod]);
							metiercpcarte.SetCPCarteValeur(PVUSaisie);
							metiercpcarte.SetCPCarteDateEmit(this._MetierDebit.MetierJourneeVente.GetEntVteDateVte());
							if (this._MetierDebit.IsMembre())
								metiercpcarte.SetCPCarteNoMembre(this._MetierDebit.MetierCarteClient.GetCarteClientNoMembre());
							return CPCarteInitModReg(metiercpcarte);
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Links a card to this line. The card's start date becomes the sale date, the line's
			/// entered prices are zeroed, and an "rpp" ModReg is added and cross-referenced both
			/// ways: the ModReg's detvte column and the card's modreg column.
			/// </summary>
			MetierCPCarte CPCarteInitModReg(MetierCPCarte metiercpcarte)
			{
				metiercpcarte.SetCPCarteDateDepart(this._MetierDebit.MetierJourneeVente.GetEntVteDateVte());
				this.PVUSaisie = 0;
				this.PVTSaisie = 0;
				ModReg NouvelleModReg = _MetierDebit.AddModReg("rpp");

				NouvelleModReg.MetierCPCarte = metiercpcarte;
				this.DonneeCartePrePayer = new MetierDebit.DonneeCartePrePayer(metiercpcarte, NouvelleModReg);
				// Rg is the negative card value, so a card worth 50 gives Rg -50.
				NouvelleModReg.Rg = -metiercpcarte.GetCPCarteValeur();
				NouvelleModReg._ModReg["detvte"] = this;
				metiercpcarte._CPCarte["modreg"] = NouvelleModReg;
				return metiercpcarte;
			}

			//Retourne 0 = Non 1 = Oui -1 = erreur
			public int IsCPCarte()
			{
				// Returns 1 for an article line with positive quantity whose critmod parameter
				// accepts this shop. Returns 0 when the parameter exists but IsMagasin rejects the
				// shop. Every other case gives -1, including a zero or negative quantity.
				lock (this)
				{
					if (QT_Vte > 0 && IsArticle())
					{
						long critMod = GetNoCritMod().Value;
						if (this._MetierDebit.MetierJourneeVente._DicCritModParam.ContainsKey(critMod))
						{
							if (this._MetierDebit.MetierJourneeVente._DicCritModParam[critMod].IsMagasin(this._MetierDebit.MetierJourneeVente.GetEntVteNoMagasin()))
							{
								return 1;
							}
							else
							{
								return 0;
							}
						}
					}
				}
				return -1;
			}

			#endregion
			#region SoldeAuto

			/// <summary>
			/// Null columns read as false and 0 respectively.
			/// </summary>
			public bool IsSoldeAuto => (_DetVte["issoldeauto"] != null) && (bool)_DetVte["issoldeauto"];
			public decimal PvSoldeAuto => (_DetVte["pvsauto"] == null) ? 0 : (decimal)_DetVte["pvsauto"];

			#endregion

			#region Supprimer

			/// <summary>
			/// Removes the linked prepaid ModReg first, then the row, then its ligvtelien link
			/// through RemouveNoDetVteLien. ValidePromo and AddFidelite then rerun on the debit.
			/// </summary>
			public void Remove()
			{
				//suppre couplage carte prepay et modreg
				if (this.DonneeCartePrePayer?.ModReg != null)
					_MetierDebit._LigVte.GetTables("modreg").Remove(this.DonneeCartePrePayer.ModReg._ModReg);

				_MetierDebit._LigVte.GetTables("detvte").Remove(_DetVte);

				if (_DetVte["ligvtelien"] != null)
				{
					_MetierDebit.RemouveNoDetVteLien((long)_DetVte["ligvtelien"]);
				}
				_MetierDebit.ValidePromo(false);
				_MetierDebit.AddFidelite();
			}

			#endregion

			#region RecalculFacteur

			public void SetFacteur(int Qte)
			{
				// Sets the quantity and then reruns ValidePromo(false) on the debit.
				QT_Vte = Qte;
				_MetierDebit.ValidePromo(false);
			}

			#endregion

			#region Ticket de service
			public bool IsService()
			{
				// False unless the line has a critmod key, a positive quantity and a
				// ticket-service manager for the sale day; the manager then answers for the
				// critmod number.
				if (IsCritMod && this.QT_Vte > 0 && this._MetierDebit._MetierJourneeVente._MetierTicketServiceGestionVente != null)
				{
					return this._MetierDebit._MetierJourneeVente._MetierTicketServiceGestionVente.IsService(GetNoCritMod().Value);
				}
				return false;
			}

			public MetierTicketService GetMetierTicketService()
			{
				// Reads the manager and GetNoCritMod().Value without the checks IsService makes.
				return this._MetierDebit._MetierJourneeVente._MetierTicketServiceGestionVente.GetMetierTicketService(GetNoCritMod().Value);
			}
			#endregion Ticket de service

			internal void CalculInfoVte()
			{
				// Wraps InfoCadeaux in an InfoVte and stores it as XML in infovte, or clears the
				// column when there is none.
				if (InfoCadeaux != null)
				{
					InfoVte infovte = new InfoVte();
					infovte.InfoCadeaux = this.InfoCadeaux;
					_DetVte["infovte"] = infovte.ToXml();
				}
				else
				{
					_DetVte["infovte"] = null;
				}
			}

			public OptionCarteComportement OptionCarteComportement
			{
				get
				{
					// A null column reads as OptionCarteComportement.Non.
					return (_DetVte["optioncartecomportement"] == null) ? OptionCarteComportement.Non : (OptionCarteComportement)_DetVte["optioncartecomportement"];
				}
				internal set { _DetVte["optioncartecomportement"] = (int)value; }
			}

			internal void _AffecteLibelleProduit(ContexteMetier contexteMetier)
			{
				// Fills the libelleproduit sub-row with the formatted description, unit and size.
				// Article lines use _SystemeMetrique and _TailleEnVente; other lines use 0 and 1.
				TClassTable libelleproduit = _DetVte.GetTable("libelleproduit");

				libelleproduit["libelle"] = _FormatDescriptif(true);
				if (IsArticle())
				{
					libelleproduit["unite"] = (int)_SystemeMetrique;
					libelleproduit["tailleenvente"] = _TailleEnVente;
				}
				else
				{
					libelleproduit["unite"] = 0;
					libelleproduit["tailleenvente"] = 1;
				}

				// Looks up a libelleproduit with the same three values and stores its number cast
				// to long?. Single quotes in the label are doubled inside the SQL text.
				libelleproduit["no_libelleproduit"] = (long?)contexteMetier.SQLReader(string.Format("SELECT no_libelleproduit FROM libelleproduit WHERE libelle = '{0}' and unite = {1} and tailleenvente = {2} LIMIT 1",
					((string)libelleproduit["libelle"]).Replace("'", "''"), libelleproduit["unite"], libelleproduit["tailleenvente"]));
			}
			#endregion "Methodes"
		}

		#endregion

		#endregion

		#region DonneeCartePrePayer

		/// <summary>
		/// Pairs a prepaid card with the ModReg created for it; Remove uses ModReg to delete that
		/// payment row along with the line.
		/// </summary>
		public class DonneeCartePrePayer
		{
			public ModReg ModReg;
			public MetierCPCarte MetierCPCarte;

			public DonneeCartePrePayer()
			{
			}

			public DonneeCartePrePayer(MetierCPCarte MetierCPCarte, ModReg ModReg = null)
				: this()
			{
				this.MetierCPCarte = MetierCPCarte;
				this.ModReg = ModReg;
			}
		}

		#endregion

		#region "Tables"

		#region EntVte

		class Ref_LigVte : TRefTable
		{
			public Ref_LigVte()
				: base("ligvte")
			{
				// When ligvte is built, an AutoCode over n_debit and no_entvte is added, the child
				// tables are attached, and the read defaults are set.
				EvConstruction += (sender, e) =>
				{
					// pk
					e.Parent.AddAutoCalcul(new AutoCode("n_debit", "no_entvte", "", ""));

					new TClassTables(e.Parent, new Ref_DetVte());
					new TClassTables(e.Parent, new Ref_ModReg());
					new TClassTable(e.Parent, MetierCarteClient.GetRefCarte(ReadOnly));
					new TClassTable(e.Parent, new Ref_Rev_Entite(ReadOnly));
					new TClassTable(e.Parent, new Ref_Rev_User(ReadOnly, "rev_caissier"));
					new TClassTables(e.Parent, new Ref_TvaVte());
					new TClassTables(e.Parent, new Ref_Si_LienVte());
					new TClassTables(e.Parent, new Ref_LigVteLien());
					// n_detail, maj and n_maj are forced read-only.
					e.Parent.Comportement.Force(ReadOnly, "n_detail", "maj", "n_maj");

					// valeurs par défaut
					e.Parent.SetLecture("libelle", "");
					// Defaults used when reading columns; ticket is also forced read-only after
					// its default.
					e.Parent.SetLecture("flag", (int)0);
					e.Parent.SetLecture("maj", (int)0);
					e.Parent.SetLecture("n_article", 0);
					e.Parent.SetLecture("n_passage", 0);
					e.Parent.SetLecture("n_point", 0);
					e.Parent.SetLecture("cptbonus", 0);
					e.Parent.SetLecture("montant_cadeaux", 0m);
					e.Parent.SetLecture("vente", 0m);
					e.Parent.SetLecture("ticket", (int)0);
					e.Parent.Comportement.Force(ReadOnly, "ticket");
					e.Parent.SetLecture("exterieur", true);
					e.Parent.SetLecture("typevente", 0);
					e.Parent.SetLecture("tmpn_article", (int)0);
					e.Parent.SetLecture("tmpn_passage", (int)0);
					e.Parent.SetLecture("tmpn_point", (int)0);
					e.Parent.SetLecture("tmpcptbonus", (int)0);
					e.Parent.SetLecture("tmpmontantcadeaux", 0m);
					e.Parent.SetLecture("tmpvente", 0m);
				};
			}
		}


		#endregion

		#region quetevendre

		class Ref_Si_LienVte : TRefTable
		{
			public Ref_Si_LienVte()
				: base("si_lienvte", Write)
			{
				// si_lienvte is written with Write_alone and holds one si_entcdecli sub-table.
				TypeInsWrite = TypeInsWrite.Write_alone;
				EvConstruction += (sender, e) =>
				{
					new TClassTable(e.Parent, new Ref_Si_EntCdeCli());
				};
			}
		}

		class Ref_LigVteLien : TRefTable
		{
			public Ref_LigVteLien()
				: base("ligvtelien", Write)
			{
				EvConstruction += (sender, e) =>
				{
				};
			}
		}

		class Ref_Si_EntCdeCli : TRefTable
		{
			public Ref_Si_EntCdeCli()
				: base("si_entcdecli")
			{
				TypeRW = ReadOnly;
				EvConstruction += (sender, e) =>
				{
					// Every column is set to None first, then only no_si_entcdecli is re-enabled
					// as read-only.
					e.Parent.Comportement.ForceAll(TypeRW.None);
					e.Parent.Comportement.Force(ReadOnly, "no_si_entcdecli");
				};
			}
		}


		#endregion

		#region DetVte

		class Ref_DetVte : TRefTable
		{
			public Ref_DetVte()
				: base("detvte")
			{
				EvConstruction += (sender, e) =>
				{
					// detvte rows hold read-only article, critmod, vterfs and rev_vendeur links,
					// plus the libelleproduit sub-table that _AffecteLibelleProduit fills.
					new TClassTable(e.Parent, new Ref_Article(ReadOnly));
					new TClassTable(e.Parent, new Ref_CritMod(ReadOnly));
					new TClassTable(e.Parent, new Ref_Sous_Famille("vterfs", ReadOnly));
					new TClassTable(e.Parent, new Ref_Rev_User(ReadOnly, "rev_vendeur"));
					new TClassTable(e.Parent, new Ref_LibelleProduit());
					e.Parent.Comportement.Force(ReadOnly, "maj");

					// These defaults back the casts in DetVte: pv, pvt, pvtht, statutvte,
					// defectueux and flag start non-null, and qt_vte starts at 1.
					e.Parent.SetLecture("pv", 0m);
					e.Parent.SetLecture("pvuht", 0m);
					e.Parent.SetLecture("pvt", 0m);
					e.Parent.SetLecture("qt_vte", 1);
					e.Parent.SetLecture("pamp", 0m);
					e.Parent.SetLecture("remise", 0m);
					e.Parent.SetLecture("remiseht", 0m);
					e.Parent.SetLecture("ecotaxeht", 0m);
					e.Parent.SetLecture("ecotaxettc", 0m);
					e.Parent.SetLecture("pvtttc", 0m);
					e.Parent.SetLecture("pvtht", 0m);
					e.Parent.SetLecture("maj", 0);
					e.Parent.SetLecture("quarantaine", 0);
					e.Parent.SetLecture("pointcadeaux", 0);
					e.Parent.SetLecture("qteres", 0);
					e.Parent.SetLecture("statutvte", 0);
					e.Parent.SetLecture("defectueux", false);
					e.Parent.SetLecture("flag", (int)0);
				};
			}
		}

		class Ref_LibelleProduit : TRefTable
		{
			public Ref_LibelleProduit()
				: base("libelleproduit")
			{
				// libelleproduit is written with Write_local_table_not_join.
				TypeInsWrite = TypeInsWrite.Write_local_table_not_join;

				EvConstruction += (sender, e) =>
				{
				};
			}
		}

		class Ref_TvaVte : TRefTable
		{
			public Ref_TvaVte()
				: base("tvavte")
			{
				EvConstruction += (sender, e) =>
				{
					// Every tvavte amount defaults to 0.
					e.Parent.SetLecture("remisettc", 0m);
					e.Parent.SetLecture("remiseht", 0m);
					e.Parent.SetLecture("tva", 0m);
					e.Parent.SetLecture("taxe1", 0m);
					e.Parent.SetLecture("pvtttc", 0m);
					e.Parent.SetLecture("pvtht", 0m);
					e.Parent.SetLecture("remiseartttc", 0m);
					e.Parent.SetLecture("remiseartht", 0m);
					e.Parent.SetLecture("ecotaxeht", 0m);
					e.Parent.SetLecture("ecotaxettc", 0m);
				};
			}
		}

		#endregion

		#region ModReg

		class Ref_ModReg : TRefTable
		{
			public Ref_ModReg()
				: base("modreg")
			{
				EvConstruction += (sender, e) =>
				{

					// modreg rows link to a reglement, a list of lienmodregdetvte rows, a
					// read-only "bonlie" bon and a read-only CP card; rg defaults to 0.
					new TClassTable(e.Parent, new Ref_Rev_Reglement());
					new TClassTables(e.Parent, new Ref_LienModregDetvte());
					MetierBon.AddRefBon(e.Parent, "bonlie", ReadOnly);
					new TClassTable(e.Parent, new MetierCPCarte.Ref_CP_Carte(ReadOnly)); //liaison carte cp interne
					e.Parent.SetLecture("quarantaine", 0);
					e.Parent.SetLecture("rg", 0m);
				};
			}
		}
		#endregion Modreg

		#endregion
	}
}
