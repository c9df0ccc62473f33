/*
 * Turns a sales ticket into in-memory objects when it is loaded and writes it back when it is
 * saved, using handlers that the constructor attaches to the base class's load and save events.
 * After load, the handlers wrap the payment and detail rows, and load the linked vouchers and
 * service follow-ups. They also make sure both ticket-discount payment entries exist. Before save,
 * they recompute line totals and rebuild the per-rate tax rows, drop empty payment rows and check
 * the school-mode flags. During the transaction, cancellation is handled and database changes are
 * queued into the single Instructions list `ins`, which is shared by the before-save and commit
 * handlers and sent once at the end of the commit handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepMetier;
using logger;
using RepGestionSQL;
using System.Data;
using LoadResources;
using TemplateObjet;
using RepCommon;
using Constantes = RepCommon.Constantes;
using RepGestionBase;
using ralrifen_GestionStock.QueVeuxTu;
using ralrifen_GestionStock.Metier.Vente;
using System.Xml.Serialization;
using ralrifen_GestionStock.Common.Paiement;
using ralrifen_GestionStock.Common;
using System.Text;
using RepGestionBase.Replication;
namespace evroBex
{
	public partial class MetierDebit : CMetier
	{
		Dictionary<Int64, int> _DicVte = new Dictionary<Int64, int>();
		/// <summary>
		/// Vouchers tied to this ticket line: filled at load from the voucher rows carrying this
		/// no_ligvte, extended before save by ChequeAutoFinDeTicket, and saved one by one in the
		/// commit handler when the ticket is not an auto-cancellation.
		/// </summary>
		List<MetierBon> _Listbon = new List<MetierBon>();
		/// <summary>
		/// Numbers of the vouchers returned by GetBonDebit at load; they are put in quarantine only
		/// when the ticket is saved as an auto-cancellation.
		/// </summary>
		List<Int64> _ListbonRemove = new List<Int64>();
		/// <summary>
		/// Service follow-ups whose detail line belongs to this ticket; on auto-cancellation each
		/// one that is not new is quarantined.
		/// </summary>
		List<MetierSuiviService> _ListSuiviService = new List<MetierSuiviService>();
		/// <summary>
		/// Customer-order numbers read from SI_LIENVTE rows; a set, so each order receives a single
		/// update instruction in the commit handler.
		/// </summary>
		HashSet<Int64> _NoEntcdeclis = new HashSet<Int64>();

		/// <summary>
		/// No access modifier makes this constructor private, so instances are created from inside
		/// the class; it only sets flags and registers handlers, and the real work runs when the
		/// base class raises the events.
		/// </summary>
		MetierDebit()
		{
			// PROCEDURE DE GESTION DU TICKET
			TransactionClient = true;
			SegmentationMagasin = true;
			RepPriorities = Constantes.RepPriorities.PriorityHigh;
			// Order matters here: the card is attached first, then payment and detail rows are
			// wrapped, then vouchers and follow-ups are loaded, and finally the discount payment
			// entries are ensured.
			EvApresLoad += delegate(object sender, ContexteMetierForLoadEventArgs e)
			{
				// Connexion à la carte
				if (IsCarte())
				{
					// The card wrapper is built on the ticket's card sub-table before the voucher
					// and loyalty-card reading, which receives it together with the sale date.
					_MetierCarteClient = new MetierCarteClientInterne(e.ContexteMetier, _LigVte.GetTable(TTable.CARTE));
					_LectureBonEtCarteCP(e.ContexteMetier, _MetierCarteClient, _MetierJourneeVente.GetEntVteDateVte());
					// Met à jour cadeaux
					SetCadeaux(e.ContexteMetier);
				}

				if (_LigVte["cptbonus"] == null)
					_LigVte["cptbonus"] = 0;

				// A ticket without an entity revision is refused at load; before save this value
				// is re-read from the store row.
				if (_LigVte["no_rev_entite"] == null)
					throw new UEG_Exception(150995079);

				var bons = new List<Int64>();
				// Both lists are sorted by ascending key, so the loops below and the code_ligne
				// numbering done at save follow key order.
				_LigVte.GetTables(TTable.MODREG).Sort((t1, t2) => ((Int64)t1["no_modreg"]).CompareTo((Int64)t2["no_modreg"]));
				_LigVte.GetTables(TTable.DETVTE).Sort((t1, t2) => ((Int64)t1["no_detvte"]).CompareTo((Int64)t2["no_detvte"]));
				foreach (TClassTable modreg in _LigVte.GetTables(TTable.MODREG))
				{
					if (modreg["no_bon"] != null)
					{
						TClassTable bonlie = modreg.GetTable(TTable.BONLIE);
						// A linked voucher row with no amount yet is read from the database by the
						// payment's voucher number, and its payment wrapper recomputes the voucher
						// amount each time it raises EvRg.
						if (bonlie["montant"] == null)
						{
							bonlie.Read(e.ContexteMetier, new ChampWhere(TTable.BONLIE, string.Format("bonlie.no_bon = {0}", modreg["no_bon"])));
							ModReg m = new ModReg(this, modreg);
							m.EvRg += delegate(object sender2, EventArgs e2)
							{
								ModReg autre = (ModReg)sender2;
								RecalculMontantBon(autre);
							};
						}
					}
					if (modreg["infovte"] != null)
					{
						// The XML is optional extra data; if it fails to parse, the exception is
						// swallowed and the row simply gets no infocadeaux.
						try
						{
							InfoVte info = SerializableXml<InfoVte>.LoadFromXML((string)modreg["infovte"]);
							if (info.InfoCadeaux != null)
							{
								modreg["infocadeaux"] = info.InfoCadeaux;
							}
						}
						catch { }
					}

					// Payments tied to given detail lines get a ModReg whose DetVtes lists those
					// lines (found by number in the sorted detail table), so the commit handler
					// can write the link rows again.
					if (modreg.GetTables(TTable.LIENMODREGDETVTE).Count > 0)
					{
						List<DetVte> detvtes = new List<DetVte>();
						TClassTables t = _LigVte.GetTables(TTable.DETVTE);
						foreach (TClassTable lien in modreg.GetTables(TTable.LIENMODREGDETVTE))
						{
							detvtes.Add(new DetVte(this, t.GetNo((Int64)lien["no_detvte"])));
						}
						if (detvtes.Count > 0)
						{
							ModReg m = new ModReg(this, modreg);
							m.DetVtes = detvtes;
						}
					}
				}

				foreach (TClassTable detvte in _LigVte.GetTables(TTable.DETVTE))
				{
					if ((string)detvte["infovte"] != "" && (string)detvte["infovte"] != null)
					{
						try
						{
							InfoVte info = SerializableXml<InfoVte>.LoadFromXML((string)detvte["infovte"]);
							if (info.InfoCadeaux != null)
							{
								detvte["infocadeaux"] = info.InfoCadeaux;
							}
						}
						catch { }
					}

					DetVte dv = new DetVte(this, detvte);

					// For a sale or promo line, the entered total is compared with quantity times
					// the sale price first, then the promo price. Example: qty 3, sale price 4.00,
					// entered 12.00 gives issoldeauto true and pvsauto 4.00; if neither price
					// matches, the row is left unchanged.
					if (dv.IsSoldeOrPromo && detvte["no_article"] != null)
					{
						Decimal px = P_PVS(e.ContexteMetier, (Int64)detvte["no_article"], false);
						Decimal pp = P_PVP(e.ContexteMetier, (Int64)detvte["no_article"], false);
						if (dv.PVTSaisie == px * dv.QT_Vte)
						{
							detvte["issoldeauto"] = true;
							detvte["pvsauto"] = px;
						}
						else if (dv.PVTSaisie == pp * dv.QT_Vte)
						{
							detvte["issoldeauto"] = true;
							detvte["pvsauto"] = pp;
						}
					}
				}

				foreach (TClassTable tc in _LigVte.GetTables(TTable.SI_LIENVTE))
				{
					Int64 noCdeCli = (Int64)tc["no_si_entcdecli"];
					if (!_NoEntcdeclis.Contains(noCdeCli)) _NoEntcdeclis.Add(noCdeCli);
				}

				// Vouchers issued on this ticket line are loaded into _Listbon; the query filters
				// on the numeric line number inserted in the text.
				e.ContexteMetier.SQLReader("SELECT no_bon FROM bon WHERE no_ligvte = " + GetLigVteNoLigVte(), data => { bons.Add(data.DataReader.GetInt64(0)); });
				foreach (Int64 noBon in bons)
					_Listbon.Add(MetierBon.LoadFromBon(e.ContexteMetier, noBon));
				// Only vouchers that already have a number are kept for later quarantine; ones
				// without a number are skipped.
				foreach (MetierBon bon in GetBonDebit(e.ContexteMetier))
				{
					if (bon.GetBonNoBon() != null)
						_ListbonRemove.Add((Int64)bon.GetBonNoBon());
				}

				var ts_suivis = new List<Int64>();
				// The join goes through detvte, so only follow-ups whose detail line has this
				// ticket's no_ligvte are returned.
				e.ContexteMetier.SQLReader("SELECT no_ts_suivis FROM ts_suivis LEFT JOIN detvte USING(no_detvte) WHERE no_ligvte = " + GetLigVteNoLigVte(), data => { ts_suivis.Add(data.DataReader.GetInt64(0)); });
				foreach (Int64 noSuivieService in ts_suivis)
					_ListSuiviService.Add(MetierSuiviService.LoadFromSuiviService(e.ContexteMetier, noSuivieService));
				SetVendeur(e.ContexteMetier, (Int64)_LigVte["no_vendeur"]);
				
				// Both ticket discounts must exist as payment entries. A missing one is added with
				// TagValide false, which makes the before-save pruning delete it unless it was
				// validated meanwhile. Only the amount discount is hooked to RfCalcul here.
				ModReg m68 = RechercherRemise(ComportementReglement.TICKET_REMISE_MONTANT);
				if (m68 == null)
				{
					m68 = AddModReg(ComportementReglement.TICKET_REMISE_MONTANT, null, null, null, null);
					m68.TagValide = false;
				}
				m68.EvRg += RfCalcul;

				ModReg m69 = RechercherRemise(ComportementReglement.TICKET_REMISE_POURCENT);
				if (m69 == null)
				{
					m69 = AddModReg(ComportementReglement.TICKET_REMISE_POURCENT, null, null, null, null);
					m69.TagValide = false;
				}

			};
			EvAvantSauvegardeBlock += delegate(object sender, ContexteMetierNoReturnsEnTransactionEventArgs e)
			{
				// Restricts the save context to the store of the current sales day.
				e.ContexteDeSauvegarde.SetMagasin(new[] { _MetierJourneeVente.GetEntVteNoMagasin() });
			};
			Instructions ins = new Instructions();
			// The before-save handler adds to the same `ins` list that the commit handler later
			// sends.
			EvAvantSauvegarde += delegate(object sender, ContexteMetierEventArgs e)
			{
				// Saving is refused in isolated mode, except while the sales day is being
				// imported.
				if (e.ContexteMetier.IsolatedMode && !MetierJourneeVente.Importation)
					throw new UEG_Exception(150995096);

				Int64 no_rev_user = Convert.ToInt64(e.ContexteMetier.SQLReader("SELECT no_rev_user FROM profil WHERE no_profil = " + e.ContexteMetier.UserParams.No_Profil));
				_LigVte["no_rev_profil"] = no_rev_user;

				// On calcul les remises article et on en profite pour calculer les remises articles en apllication de la remise globale
				Calcule_Remise_Article();

				// A forced time on the ticket replaces the current local time; the UTC time is
				// always the current one.
				DateTime heure = DateTime.Now;
				if (_LigVte["heureforce"] != null)
					heure = (DateTime)_LigVte["heureforce"];
				DateTime heureUtc = DateTime.UtcNow;
				// Totals are rebuilt only for a normal ticket (autoannulation null or false); an
				// auto-cancellation keeps its stored values and only has its school mode checked.
				if (_LigVte["autoannulation"] == null || !(bool)_LigVte["autoannulation"])
				{
					_LigVte["heure"] = heure;
					_LigVte["heureutc"] = heureUtc;
					TClassTables tCtvaventes = _LigVte.GetTables(TTable.TVAVTE);
					foreach (TClassTable t in tCtvaventes)
						t.Delete(); // On va recalculer tout, on supprime donc toutes les lignes

					Dictionary<decimal, TClassTable> taxe = new Dictionary<decimal, TClassTable>(); // Permettra d'alimenter et de réutiliser la table
					decimal pvtht = 0, pvtttc = 0, ecoTaxeHT = 0, ecoTaxeTTC = 0;
					int code_ligne = 0;
					foreach (TClassTable t in _LigVte.GetTables(TTable.DETVTE))
					{
						DetVte dv = new DetVte(this, t);
						// An automatic article discount is moved into the line price: with store
						// prices excluding tax it is taken off pvtht, otherwise off pvt, the line
						// is marked offered, and the discount is then cleared. Example: pvt 20.00
						// with an automatic discount of 5.00 becomes 15.00.
						if (dv.RemiseAutoArticle != 0)
						{
							dv.Statut = StatutVte.StatutArtOfferte;
							if (_MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
							{
								t["pvtht"] = (decimal)t["pvtht"] - dv.RemiseAutoArticle;
							}
							else
							{
								t["pvt"] = (decimal)t["pvt"] - dv.RemiseAutoArticle;
							}

							dv.RemiseAutoArticle = 0;
						}
						// After the recalculation, the totals are read through a new wrapper dv2
						// over the same row.
						dv.CalCulSurModification(false);
						t["heure"] = heure;
						// Lines are numbered 1, 2, 3… in the sorted detail order.
						t["code_ligne"] = (code_ligne += 1);
						DetVte dv2 = new DetVte(this, t);
						pvtht += dv2.PVTHT_Reel;
						pvtttc += dv2.PVTTTC_Reel;
						ecoTaxeHT += dv2.EcoTaxeHT;
						ecoTaxeTTC += dv2.EcoTaxeTTC;

						TClassTable ttva = null;
						// One tax row per distinct Taxe1 rate; lines sharing a rate add into the
						// same row. Example: lines at 20, 5.5 and 20 give two rows, and the 20 row
						// holds the sums of the first and third lines.
						if (!taxe.ContainsKey(dv2.Taxe1))
						{
							ttva = tCtvaventes.AddNewClassTable();
							ttva["taxe1"] = dv2.Taxe1;
							ttva["code_tva"] = dv2.CodeTva;
							taxe.Add(dv2.Taxe1, ttva);
						}
						else ttva = taxe[dv2.Taxe1];
						ttva["remisettc"] = (decimal)ttva["remisettc"] + dv2.RemiseTTC;
						ttva["remiseht"] = (decimal)ttva["remiseht"] + dv2.RemiseHT;
						ttva["remiseartttc"] = (decimal)ttva["remiseartttc"] + dv2.RemiseArtTTC;
						ttva["remiseartht"] = (decimal)ttva["remiseartht"] + dv2.RemiseArtHT;
						ttva["tva"] = (decimal)ttva["tva"] + dv2.TVA;
						ttva["ecotaxeht"] = (decimal)ttva["ecotaxeht"] + dv2.EcoTaxeHT;
						ttva["ecotaxettc"] = (decimal)ttva["ecotaxettc"] + dv2.EcoTaxeTTC;
						ttva["pvtttc"] = (decimal)ttva["pvtttc"] + dv2.PVTTTC_Reel;
						ttva["pvtht"] = (decimal)ttva["pvtht"] + dv2.PVTHT_Reel;
						dv2.CalculInfoVte();
					}

					// Tax rows are ordered by ascending rate and renumbered, so in the example the
					// 5.5 row gets code_ligne 1 and the 20 row gets 2.
					tCtvaventes.Sort((x, y) => ((decimal)x["taxe1"]).CompareTo(y["taxe1"]));
					code_ligne = 0;
					foreach (TClassTable t in tCtvaventes)
						t["code_ligne"] = (code_ligne += 1);

					_LigVte["pvtht"] = pvtht; // Pour permettre de réexporter dans un état
					_LigVte["pvtttc"] = pvtttc;
					_LigVte["ecotaxeht"] = ecoTaxeHT;
					_LigVte["ecotaxettc"] = ecoTaxeTTC;
					_LigVte["n_ligne"] = _LigVte.GetTables(TTable.DETVTE).Count;
					_LigVte["soldepoint"] = 0;
					if (IsCarte())
					{
						_LigVte["no_carte_compte"] = MetierCarteClient.GetCarteClientNoCarte();
					}
					foreach (TClassTable modReg in _LigVte.GetTables(TTable.MODREG))
					{
						// A payment row is deleted when: its amount is null; or its amount is zero
						// with no transaction id, no detax tag and no customer order; or it is
						// flagged not valid; or it is deactivated. CalculInfoVte still runs on
						// each row afterwards.
						if (modReg["rg"] == null
							|| ((decimal)modReg["rg"] == 0 && (modReg["transacid"] == null || (string)modReg["transacid"] == "") && modReg["tagdetaxe"] == null && modReg["no_si_entcdecli"] == null)
							|| ((modReg["tagvalide"] != null && (bool)modReg["tagvalide"] == false)
							|| (modReg["desactivation"] != null && (bool)modReg["desactivation"] == true)))
						{
							modReg.Delete();
						}
						ModReg m = new ModReg(this, modReg);
						m.CalculInfoVte();
					}

					// The entity revision is refreshed from the store of the sales day.
					e.ContexteMetier.SQLReader("SELECT no_rev_entite FROM magasin WHERE no_magasin = " + _MetierJourneeVente.GetEntVteNoMagasin(),
						delegate(SQLReaderResult data)
						{
							_LigVte["no_rev_entite"] = data.DataReader.GetInt64(0);
						});
					// Automatic end-of-ticket vouchers join _Listbon and are saved in the commit
					// handler.
					_Listbon.AddRange(ChequeAutoFinDeTicket(e.ContexteMetier));
				}
				else if ((bool)_LigVte["modeecole"] != e.ContexteMetier.ModeEcoleCaisse)
					throw new UEG_Exception(150995097);

				// On vérifie que le journal est toujours au mode demandé
				if ((bool)_MetierJourneeVente._EntVte["modeecole"] != e.ContexteMetier.ModeEcoleCaisse)
					throw new UEG_Exception(150995097);
				_LigVte["modeecole"] = e.ContexteMetier.ModeEcoleCaisse;

				// The loyalty end instruction is queued now but sent only with the rest of `ins`
				// in the commit handler.
				ins.Add(FinFidelite());
				SetVersionProgramme();
			};
			// An auto-cancellation marks the cancelled ticket as annulled through the replicator.
			// A modification instead builds the cancellation of the previous ticket through
			// Annulation, checks its school mode and saves it inside this transaction. Either way,
			// an accounting cancellation audit entry is logged when a previous ticket number is
			// present.
			EvAvantSauvegardeBlock += delegate(object sender, ContexteMetierNoReturnsEnTransactionEventArgs e)
			{
				if (_LigVte["autoannulation"] != null)
				{
					if ((bool)_LigVte["autoannulation"])
					{
						e.ContexteMetier.SendToReplicateur(new InstructionUpdate(TTable.LIGVTE, new Field("annulation", true), Convert.ToString(_LigVte["autoannule_no_ligvte"])), RepPriorities, Constantes.JobTypes.JOB_LIGVTE, new[] { _MetierJourneeVente.GetEntVteNoMagasin().ToString() });
					}
					else
					{
						_LigVte["no_ligvteann"] = null;
						_LigVte["no_ligvtemodif"] = _LigVte["autoannule_no_ligvte"];
						MetierDebit annul = Annulation(e.ContexteMetier, (Int64?)_LigVte["autoannule_no_ligvte"], (string)_LigVte["annulationlibelle"]);
						if (annul != null && (bool)annul._LigVte["modeecole"] != e.ContexteMetier.ModeEcoleCaisse)
							throw new UEG_Exception(150995097);
						if (annul != null)
							annul.Sauvegarde(e.ContexteMetier, false);
					}

					if (_LigVte["autoannule_no_ligvte"] != null)
						ULog.ThreadLog.NF525.Audit190_AnnulationComptableTicket(Signature.FormatNF525DocumentTicket((Int64)_LigVte["autoannule_no_ligvte"]));
				}
			};
			// Queues the follow-up updates, mostly built from the GetMagicField values of the rows
			// just saved, and sends them all in one call at the end.
			EvApresSauvegardeAvantCommit += delegate(object sender, ContexteMetierNoReturnsEnTransactionEventArgs e)
			{
				// On met à jour toutes les lignes ventes
				foreach (TClassTable t in _LigVte.GetTables(TTable.DETVTE))
				{
					ins.Add(new InstMajDetvteMagic(t.GetMagicField("no_detvte")));
				}

				// On met à jour les commandes clients
				if (!MetaFonction)
				{
					foreach (Int64 i in _NoEntcdeclis)
					{
						ins.Add(new InstMajCdeCliMagic(i.ToString(), _LigVte.GetMagicField("no_ligvte")));
					}
				}
				// On met à jour les méthodes de paiements
				if (!MetaFonction)
				{
					foreach (ModReg reg in GetModRegs(true, null))
					{
						// Link rows between each payment and its detail lines are written again
						// from DetVtes.
						if (reg.DetVtes != null && reg.DetVtes.Count > 0)
						{
							foreach (DetVte t in reg.DetVtes)
							{
								ins.Add(new InsInsertMagic(TTable.LIENMODREGDETVTE, reg._ModReg.GetMagicField("no_modreg"), t._DetVte.GetMagicField("no_detvte")));
							}
						}
						// A voucher created by a payment is saved with the member number when
						// there is one and linked to the payment. If it belongs to a customer
						// order, the order state is set to 0 and each order detail gets qte_annul
						// 0.
						MetierBon bonC = reg.GetMetierCreateBon(e.ContexteMetier);
						if (bonC != null)
						{
							if (IsMembre())
							{
								bonC.SetBonNoMembre(MetierCarteClient.GetCarteClientNoMembre());
							}
							bonC.Sauvegarde(e.ContexteMetier, true);
							ins.Add(new InsUpdateMagic(TTable.MODREG, bonC.GetPrincipalMagicField("no_bon"), reg._ModReg.GetMagicField("no_modreg")));
							Int64? noSiCdeCli = bonC.GetBonNoSiEntCdeCli();
							if (noSiCdeCli != null)
							{
								ins.Add(new InsUpdateMagic(TTable.SI_ENTCDECLI, new Field("etat", 0), bonC.GetBonNoSiEntCdeCli()));
								e.ContexteMetier.SQLReader("SELECT no_si_detcdecli, qte_cde - qte_exp FROM si_detcdecli LEFT JOIN si_ligcdecli USING(no_si_ligcdecli) WHERE no_si_entcdecli = " + bonC.GetBonNoSiEntCdeCli(), delegate(SQLReaderResult data)
								{
									ins.Add(new InsUpdateMagic(TTable.SI_DETCDECLI, new Field("qte_annul", 0), new Nullable<long>(data.DataReader.GetInt32(0))));
								});
							}
						}
						// A returned voucher gets a replacement instruction whose flag is true
						// except on auto-cancellation. Otherwise, on auto-cancellation, an
						// existing issued voucher is quarantined, and its customer order is set to
						// state 50 with a cancellation date.
						MetierBon bonR = reg.GetMetierRetourBon();
						if (bonR != null)
						{
							// On envoi le remplacement des bons
							ins.Add(new InstMajBon((long)bonR.GetBonNoBon(), !(_LigVte["autoannulation"] != null && (bool)_LigVte["autoannulation"])));
						}
						else if (_LigVte["autoannulation"] != null && (bool)_LigVte["autoannulation"])
						{
							MetierBon bonE = reg.GetMetierEmissionBon();
							if (bonE != null && !bonE.IsCreation())
							{
								// On met le bon en quarantaine
								ins.Add(new InstructionQuarantaine(TTable.BON, bonE.GetBonNoBon().ToString(), TypeQuarantaine.QUARANTAINE_PURE));
								Int64? noSiCdeCli = bonE.GetBonNoSiEntCdeCli();
								if (noSiCdeCli != null)
								{
									ins.Add(new InsUpdateMagic(TTable.SI_ENTCDECLI, new Field("etat", 50), new Field("date_annulation", DateTime.Now), bonE.GetBonNoSiEntCdeCli()));
									e.ContexteMetier.SQLReader("SELECT no_si_detcdecli, qte_cde - qte_exp FROM si_detcdecli LEFT JOIN si_ligcdecli USING(no_si_ligcdecli) WHERE no_si_entcdecli = " + bonE.GetBonNoSiEntCdeCli(), delegate(SQLReaderResult data)
									{
										// Cancelled quantity is the remaining quantity, floored at
										// zero. Example: ordered 5, shipped 2 gives 3; shipped 6
										// gives 0.
										ins.Add(new InsUpdateMagic(TTable.SI_DETCDECLI, new Field("qte_annul", Math.Max(0, data.DataReader.GetInt32(1))), new Nullable<long>(data.DataReader.GetInt32(0))));
									});
								}
							}
						}

						// A new loyalty card is saved as sold and linked to the payment. On an
						// existing rechargeable card, an expired value can be reset by adding
						// minus the current value, and the validity date is recalculated, or
						// cleared with "%nil%" when no date results.
						if (reg.TypeReglement == ComportementReglement.TICKET_CREDIT_FIDELITE)
						{
							MetierCPCarte metierCP = reg.MetierCPCarte;
							if (reg.IsCreationCPCarte)
							{
								metierCP.SauveMontantOFF();
								metierCP.SetCPCarteVendue(true);
								metierCP.Sauvegarde(e.ContexteMetier, true);
								ins.Add(new InsUpdateMagic(TTable.MODREG, metierCP.GetPrincipalMagicField("no_cp_carte"), reg._ModReg.GetMagicField("no_modreg")));
							}
							else if (metierCP.MetierCPParam.OptionCP.Rechargeable)
							{
								if (metierCP.MetierCPParam.OptionCP.ResetMontantSiRechercheDatePerime)
								{
									DateTime? dt = metierCP.GetCPCarteDateValidite();
									if (dt.HasValue && (dt < _MetierJourneeVente.GetEntVteDateVte()))
									{
										ins.Add(new InsUpdateMagic(TTable.CP_CARTE, new UField("valeur", -metierCP.GetCPCarteValeur(), "+", ""), metierCP.GetPrincipalMagicField("no_cp_carte")));
									}
								}
								if (metierCP.MetierCPParam.OptionCP.RecalculValidite)
								{
									DateTime? dt = metierCP.GetCalculDateValidite(_MetierJourneeVente.GetEntVteDateVte());
									if (dt.HasValue)
										ins.Add(new InsUpdateMagic(TTable.CP_CARTE, new Field("date_validite", StringSQL.FormatSQLDate(dt.Value)), metierCP.GetPrincipalMagicField("no_cp_carte")));
									else
										ins.Add(new InsUpdateMagic(TTable.CP_CARTE, new Field("date_validite", "%nil%"), metierCP.GetPrincipalMagicField("no_cp_carte")));
								}
							}

							// The bonus applies when it is enabled and the sale date lies within
							// the optional start and end dates. The card value then grows by P100
							// percent of -Rg, rounded to TailleDecimal. Example: Rg -50, P100 10
							// and 2 decimals give +5.00.
							if (metierCP.MetierCPParam.OptionCP.ActiverBonus
								&& (!metierCP.MetierCPParam.OptionCP.ADateDebut || (metierCP.MetierCPParam.OptionCP.DateDebut <= _MetierJourneeVente.GetEntVteDateVte()))
								&& (!metierCP.MetierCPParam.OptionCP.ADateFin || metierCP.MetierCPParam.OptionCP.DateFin >= _MetierJourneeVente.GetEntVteDateVte()))

							{
								ins.Add(new InsUpdateMagic(TTable.CP_CARTE, new UField("valeur", Math.Round((-reg.Rg) * metierCP.MetierCPParam.OptionCP.P100 / 100M, e.ContexteMetier.UserParams.LocalComportement.TailleDecimal), "+", ""), metierCP.GetPrincipalMagicField("no_cp_carte")));
							}
						}
						else if (reg.TypeReglement == ComportementReglement.TICKET_CREDIT_UTILISATION_FIDELITE)
						{
							MetierCPCarte metierCP = reg.MetierCPCarte;
							//Carte utilisable une fois
							if (metierCP.MetierCPParam.OptionCP.UtilisableUneFois)
							{
								// A card usable only once is locked after use.
								ins.Add(new InsUpdateMagic(TTable.CP_CARTE, new Field("verrou", true), metierCP.GetPrincipalMagicField("no_cp_carte")));
							}
						}
					}
				}

				// On auto-cancellation, the previous vouchers, the existing service follow-ups and
				// the floating-point rows of the cancelled ticket are quarantined.
				if (_LigVte["autoannulation"] != null && (bool)_LigVte["autoannulation"])
				{
					if (!MetaFonction)
					{
						foreach (long i in _ListbonRemove)
						{
							ins.Add(new InstructionQuarantaine(TTable.BON, i.ToString(), TypeQuarantaine.QUARANTAINE_PURE));
						}
					}
					if (!MetaFonction)
					{
						foreach (MetierSuiviService suivis in _ListSuiviService)
						{
							if (!suivis.IsCreation())
							{
								ins.Add(new InstructionQuarantaine(TTable.TS_SUIVIS, suivis.GetTSSuivieNoTSSuivis().ToString(), TypeQuarantaine.QUARANTAINE_PURE));
							}
						}
					}
					e.ContexteMetier.SQLReader("SELECT point FROM cartepointflottant WHERE no_ligvte = " + Convert.ToString(_LigVte["autoannule_no_ligvte"]), delegate(SQLReaderResult Data)
					{
						int point = Data.DataReader.GetInt32(0);
						ins.Add(new InstQuanrantaineWithCondition(TTable.CARTEPOINTFLOTTANT, "cartepointflottant.no_ligvte = {0}", TypeQuarantaine.QUARANTAINE_PURE, new Field("no_ligvte", Convert.ToString(_LigVte["autoannule_no_ligvte"]))));
						ins.Add(new InstQuanrantaineWithCondition(TTable.CARTEPOINTFLOTTANT, "cartepointflottant.no_ligvte = {0}", TypeQuarantaine.QUARANTAINE_PURE, new Field("no_ligvte", Convert.ToString(_LigVte["autoannule_no_ligvte"]))));
					});
				}
				else
				{
					Instruction inspf = null;
					// Otherwise, a non-zero floating-point balance is inserted as a row tied to
					// this ticket, the card when there is one, and the sale date.
					if (_LigVte["pointflottant"] != null)
					{
						if ((int)_LigVte["pointflottant"] != 0)
						{
							inspf = new InsInsertMagic(TTable.CARTEPOINTFLOTTANT,
								new Field("point", (int)_LigVte["pointflottant"]),
								new Field("no_carte", MetierCarteClient.GetCarteClientNoCarte() != null ? MetierCarteClient.GetCarteClientNoCarte().ToString() : null),
								new Field("datecreation", _MetierJourneeVente.GetEntVteDateVte()),
								_LigVte.GetMagicField("no_ligvte"));
							ins.Add(inspf);
						}
					}
					foreach (MetierBon bon in _Listbon)
					{
						bon.Sauvegarde(e.ContexteMetier, true);
					}

					// A gift-cheque payment creates a purchase voucher in the store currency. A
					// fixed amount is used when present, otherwise a percentage.
					ModReg reg = RechercherReg(ComportementReglement.TICKET_PAY_CHEQUE, null);
					if (reg != null && reg.InfoCadeaux != null && reg.InfoCadeaux.cheque)
					{
						MetierBon bon = new MetierBon();
						bon.SetBonTypeBon(e.ContexteMetier, TType_Bon.TBON_ACHAT);
						bon.SetBonDateEmis(e.ContexteMetier, _MetierJourneeVente.GetEntVteDateVte());
						bon.SetBonNoMonnaies(_MetierJourneeVente.MonnaiesMagasin.GetPariteNoMonnaies()); // par definition le bon est dans la monnaie courante
						bon.SetBonLibelle(LoadPack.StringFormat("Création Automatique : {0:d}", bon.GetBonDateEmis()));

						if (reg.InfoCadeaux.Montant != null)
							bon.SetBonMontant((decimal)reg.InfoCadeaux.Montant);
						else if (reg.InfoCadeaux.Pourcentage != null)
							bon.SetBonPourcentage((decimal)reg.InfoCadeaux.Pourcentage);

						if (IsMembre())
						{
							bon.SetBonNoMembre(MetierCarteClient.GetCarteClientNoMembre());
						}
						bon.SetBonNoLigVte(_LigVte.GetMagicField("no_ligvte"));
						bon.Sauvegarde(e.ContexteMetier, true);
					}
				}

				// The signing and large-ticket instructions come last, then the whole list goes to
				// the replicator for this store in a single call.
				ins.Add(new InsSignerVente(TTable.LIGVTE, _LigVte.GetMagicField("no_ligvte")));
				ins.Add(new InsGrandTicket(_LigVte.GetMagicField("no_ligvte")));

				e.ContexteMetier.SendToReplicateur(ins, RepPriorities, Constantes.JobTypes.JOB_LIGVTE, new[] { _MetierJourneeVente.GetEntVteNoMagasin().ToString() });
			};
			EvApresSauvegarde += delegate(object sender, ContexteMetierNoReturnsEventArgs e)
			{
				// After the save, a summary of the sale is written to the "Vte" log.
				using (e.ContexteMetier.UseLog("Vte", true, true, false, false))
				{
					ULog log = e.ContexteMetier.Logs;
					StringBuilder builder = InfoVente();
					log.Info(builder.ToString());
				}
			};
		}
	}
}
