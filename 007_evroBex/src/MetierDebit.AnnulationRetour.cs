/*
 * Builds and edits the header, detail, tax and payment rows of one sale held in `_LigVte` and its
 * child tables. A cancellation copies a saved sale, either in the current sales day or in a day
 * created for it, and negates every amount so that the copy offsets the original. A return adds
 * detail lines that point back to the original sale's detail rows through `ligvtelien` rows.
 * Payment lines are `ModReg` wrappers over `modreg` rows, found by masking the rule flags. Adding
 * a payment line first recalculates the tax-free refund lines, and parked sales write NF525 audit
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

using RepCommon;
using RepMetier;
using TemplateObjet.ParamsControl;
using RepGestionBase;

using logger;
using ralrifen_Clients;
using ralrifen_GestionStock;
using ralrifen_GestionStock.QueVeuxTu;

namespace evroBex
{
    public partial class MetierDebit : CMetier
    {
        /// <summary>
        /// Returns null when `No_LigVte` is null. Otherwise the order is fixed: cancel the invoice
        /// tied to the sale, load the debit and reject it if it is already a cancellation, pick or
        /// create the sales day that receives the copy, and then negate the copy. The invoice is
        /// cancelled before the already-cancelled check, so that check does not stop the invoice
        /// step. The sale date must be set, because `DateVte.Value` is read when a new day is
        /// created.
        /// </summary>
        private MetierDebit Annulation(ContexteMetier ContexteMetier, long? No_LigVte, string libelle)
		{
            MetierDebit MetierDebitAnnulation = null;
			if(No_LigVte != null)
			{
                MetierFacture FactAnnulation = MetierFacture.ModifyFromNoLigVte(ContexteMetier, Convert.ToString(No_LigVte));
                // The invoice is cancelled only when it has a last invoice number.
                if (FactAnnulation.GetFactureNoLastFacture() != null)
                    FactAnnulation.AnnulationFacture(ContexteMetier, false);
                MetierDebitAnnulation = _MetierJourneeVente.LoadAnnulationDebit(ContexteMetier, No_LigVte.Value);
                MetierDebitAnnulation.SetLigVteLibelle(ContexteMetier, libelle);
                if (MetierDebitAnnulation._LigVte["annulation"] != null && (bool)MetierDebitAnnulation._LigVte["annulation"]) throw (new UEG_Exception((int)CodeExceptionUEG.EG_5083_annulation));

                MetierJourneeVente MetierJourneeVente = _MetierJourneeVente;
                // When the debit loaded from the current day is not a primary key, the sale's own
                // day is loaded instead. This uses the current day's `VteExterieur` setting, and
                // the debit is loaded again from that day.
                if (! MetierDebitAnnulation.IsPrimaryKey)
                {
                    bool Ext = _MetierJourneeVente.VteExterieur;
                    MetierJourneeVente = MetierJourneeVente.LoadLigVte(ContexteMetier, No_LigVte.Value, Ext);
                    MetierDebitAnnulation = MetierJourneeVente.LoadAnnulationDebit(ContexteMetier, No_LigVte.Value);
                }

				// A negative `IsAutoriseSaisie` result means the copy cannot go into this day, so
				// a separate day is built for it. Otherwise `CloneNew` turns the loaded debit into
				// a new row in place.
				if(MetierJourneeVente.IsAutoriseSaisie(ContexteMetier) < 0)
				{
					DateTime? DateVte	= MetierDebitAnnulation.MetierJourneeVente.GetEntVteDateVte();
					bool ext			= MetierDebitAnnulation.MetierJourneeVente.VteExterieur;

					// The date is raised to the user's `LimitDate` when it is earlier. `ext`
					// becomes true when the date was moved or when the sale is not from today. For
					// example, a sale three days old is always marked exterior.
					if (DateVte < ContexteMetier.UserParams.LimitDate) DateVte = ContexteMetier.UserParams.LimitDate;
					if (DateVte != MetierDebitAnnulation.MetierJourneeVente.GetEntVteDateVte() || MetierDebitAnnulation.MetierJourneeVente.GetEntVteDateVte() != DateTime.Now.Date)
						ext = true;

					// The register number keeps its last two digits, shifted by 100 and keeping
					// its sign. For example, register 3 becomes 103, register 205 becomes 105, and
					// register -3 becomes -3 % 100 - 100 = -103.
					MetierJourneeVente = MetierJourneeVente.AutoCreateVente(ContexteMetier, DateVte.Value,
								MetierJourneeVente.GetEntVteNoMagasin(), MetierJourneeVente.GetEntVteCaisse() >= 0 ? (short)(MetierJourneeVente.GetEntVteCaisse() % 100 + 100) : (short)(MetierJourneeVente.GetEntVteCaisse() % 100 - 100), ext, false);
					MetierJourneeVente.Sauvegarde(ContexteMetier, true);

                    // The debit is cloned into the new day, and that new day was saved just
                    // before.
                    MetierDebitAnnulation = MetierJourneeVente.CreateCloneDebit(ContexteMetier, MetierDebitAnnulation, null);
				}
				else
				{
					MetierDebitAnnulation.CloneNew();
				}
                // These three flags and `no_ligvteann` tie the copy to the sale it cancels.
                MetierDebitAnnulation._LigVte["autoannulation"] = true;
                MetierDebitAnnulation._LigVte["no_ligvteann"] = No_LigVte;
                MetierDebitAnnulation._LigVte["annulation"] = true;

                MetierDebitAnnulation.SetLigVteLibelle(ContexteMetier, libelle);

				// One timestamp is taken once and written to every detail row and to the header,
				// so all rows of the copy share the same time.
				DateTime HeureVte = DateTime.Now;
                // Every detail amount is negated. For example, a line with `qt_vte` 2 and `pvtttc`
                // 30.00 becomes -2 and -30.00. Values cast without a null check must be present,
                // or unboxing throws. The two extra tax values fall back to 0 when null. Gift and
                // sale info are cleared so that they do not carry into the reversal.
                foreach (TClassTable Table in (TClassTable)MetierDebitAnnulation._LigVte.GetTables("detvte"))
				{
					Table["heure"] = HeureVte;
					Table["qt_vte"] = -(int)Table["qt_vte"];
					Table["pvt"] = -(decimal)Table["pvt"];
					Table["pvtht"] = -(decimal)Table["pvtht"];
					Table["pvtttc"] = -(decimal)Table["pvtttc"];
					Table["tva"] = -(decimal)Table["tva"];
					Table["valeur_taxe1_1"] = Table["valeur_taxe1_1"] != null ? -(decimal)Table["valeur_taxe1_1"] : 0;
					Table["valeur_taxe1_2"] = Table["valeur_taxe1_2"] != null ? -(decimal)Table["valeur_taxe1_2"] : 0;
					Table["remise"] = -(decimal)Table["remise"];
					Table["remiseht"] = -(decimal)Table["remiseht"];
					Table["remiseartttc"] = -(decimal)Table["remiseartttc"];
					Table["remiseartht"] = -(decimal)Table["remiseartht"];
					Table["ecotaxeht"] = -(decimal)Table["ecotaxeht"];
					Table["ecotaxettc"] = -(decimal)Table["ecotaxettc"];
                    Table["infocadeaux"] = null;
                    Table["infovte"] = null;
				}
                // The per-rate tax totals are negated the same way, so they still agree with the
                // negated detail rows.
                foreach (TClassTable Table in (TClassTable)MetierDebitAnnulation._LigVte.GetTables("tvavte"))
				{
					Table["remisettc"] = -(decimal)Table["remisettc"];
					Table["remiseht"] = -(decimal)Table["remiseht"];
					Table["remiseartttc"] = -(decimal)Table["remiseartttc"];
					Table["remiseartht"] = -(decimal)Table["remiseartht"];
					Table["tva"] = -(decimal)Table["tva"];
					Table["pvtttc"] = -(decimal)Table["pvtttc"];
					Table["pvtht"] = -(decimal)Table["pvtht"];
					Table["ecotaxeht"] = -(decimal)Table["ecotaxeht"];
					Table["ecotaxettc"] = -(decimal)Table["ecotaxettc"];
				}
                // Payment amounts are negated, and so is the foreign-currency value when it is
                // present.
                foreach (TClassTable Table in (TClassTable)MetierDebitAnnulation._LigVte.GetTables("modreg"))
				{
					Table["rg"] = -(decimal)Table["rg"];
					if (Table["valeurdevise"] != null)
					{
						Table["valeurdevise"] = -(decimal)Table["valeurdevise"];
					}
                    Table["infocadeaux"] = null;
                    Table["infovte"] = null;
				}
                MetierDebitAnnulation._LigVte["heure"] = HeureVte;
                MetierDebitAnnulation._LigVte["pvtht"] = -(decimal)MetierDebitAnnulation._LigVte["pvtht"];
                MetierDebitAnnulation._LigVte["pvtttc"] = -(decimal)MetierDebitAnnulation._LigVte["pvtttc"];
                MetierDebitAnnulation._LigVte["ecotaxeht"] = -(decimal)MetierDebitAnnulation._LigVte["ecotaxeht"];
                MetierDebitAnnulation._LigVte["ecotaxettc"] = -(decimal)MetierDebitAnnulation._LigVte["ecotaxettc"];
                // The points balance is not negated. It is set to the loyalty card's current
                // points, or to 0 when there is no card.
                if (MetierDebitAnnulation.MetierCarteClient != null)
                    MetierDebitAnnulation._LigVte["soldepoint"] = MetierDebitAnnulation.MetierCarteClient.GetMetaCarteNPoint();
                else
                    MetierDebitAnnulation._LigVte["soldepoint"] = 0;
				MetierDebitAnnulation._LigVte["n_point"] = -(int)MetierDebitAnnulation._LigVte["n_point"];
				// A null bonus counter becomes 0. The other counters must be non-null to be
				// negated.
				MetierDebitAnnulation._LigVte["cptbonus"] = MetierDebitAnnulation._LigVte["cptbonus"] != null ? -(int)MetierDebitAnnulation._LigVte["cptbonus"] : (int)0;
				MetierDebitAnnulation._LigVte["n_passage"] = -(int)MetierDebitAnnulation._LigVte["n_passage"];
				MetierDebitAnnulation._LigVte["n_article"] = -(int)MetierDebitAnnulation._LigVte["n_article"];
				MetierDebitAnnulation._LigVte["vente"] = -(decimal)MetierDebitAnnulation._LigVte["vente"];
				MetierDebitAnnulation._LigVte["montant_cadeaux"] = -(decimal)MetierDebitAnnulation._LigVte["montant_cadeaux"];
				MetierDebitAnnulation._LigVte["typevente"] = (int)TypeDebit.Annulation;
			}
            return MetierDebitAnnulation;
		}

        /// <summary>
        /// Permet d'obtenir la clé utilisé en debit à afficher
        /// </summary>
        public string GetCodeCleDebit()
        {
            // `signature` holds tab-separated fields. This reads field 2 and passes it through
            // `Crypte.CodeCleDebit` for display. The signature must have at least three fields, or
            // indexing throws.
            return Crypte.CodeCleDebit(((string)_LigVte["signature"]).Split('\t')[2]);
        }
        /// <summary>
        /// Same as `GetCodeCleDebit`, but uses field 1, the key that came before this debit.
        /// </summary>
        public string GetCodeCleAvantDebit()
        {
            return Crypte.CodeCleDebit(((string)_LigVte["signature"]).Split('\t')[1]);
        }

        /// <summary>
        /// These return the raw fields 2 and 1 of the signature, without the display conversion.
        /// </summary>
        public string GetSignatureDebit() { return ((string)_LigVte["signature"]).Split('\t')[2]; }
        public string GetSignatureAvantDebit() { return ((string)_LigVte["signature"]).Split('\t')[1]; }

        /// <summary>
        /// True only when field 0 of the signature is exactly "O".
        /// </summary>
        public bool GetCodeCleFirstDebit()
        {
            return ((string)_LigVte["signature"]).Split('\t')[0] == "O";
        }

        /// <summary>
        /// Bit field stored in the header's `flag` column. Its setter writes the column directly,
        /// so other bits are kept only by the masking in the callers.
        /// </summary>
        private int Flag
        {
            get { return (int)_LigVte["flag"]; }
            set { _LigVte["flag"] = value; }
        }
        public bool GetVenteInternet()
        {
            // True when the `HorsMagasin` bits are all set.
            return (Flag & (int)FlagValue.HorsMagasin) == (int)FlagValue.HorsMagasin;
        }
        public void SetVenteInternet(bool vi)
        {
            // Sets or clears only the `HorsMagasin` bits and leaves every other bit of `flag`
            // unchanged.
            if (vi) Flag |= (int)FlagValue.HorsMagasin; else Flag = Flag & ~((int)FlagValue.HorsMagasin);
        }

        /// <summary>
        /// A sale line counts as a gift when its entered total price is zero. Returns true if any
        /// line with this code is such a line, and false when no line matches.
        /// </summary>
        public bool IsCadeaux(string code)
        {
            foreach (var item in RetourDetvteArticle(code))
            {
                if (item.PVTSaisie == 0) return true;
            }
            return false;
        }
        public List<DetVte> RetourDetvteArticle(string code)
        {
            // The search code is lowercased and trimmed, but detail codes are compared exactly. A
            // stored code that has capitals or padding never matches.
            code = code.ToLower().Trim();
            List<DetVte> retour = new List<DetVte>();
            foreach (var detvte in this.GetDetVtes())
            {
                if (detvte.Code == code) retour.Add(detvte);
            }
            return retour;
        }

        public bool IsPostEMail
        {
            get
            {
                // The checks short-circuit, so `MetierCarteClient` is read only after `IsMembre()`
                // is true.
                if( IsMembre() && MetierCarteClient.IsMail && MetierCarteClient.GetMembreOkMail()) return true;
                return false;
            }
        }

        /// <summary>
        /// Takes the first detail of the source sale whose trimmed code equals the trimmed `Code`.
        /// The comparison is case-sensitive. Returns null when nothing matches.
        /// </summary>
        public DetVte AddRetourLien(ContexteMetier ContexteMetier, MetierDebit debitSource, string Code, bool ForceDefecteux = false)
        {
            foreach (var item in debitSource.GetDetVtes())
            {
                if (item.Code.Trim() == Code.Trim()) return AddRetourLien(ContexteMetier, item, ForceDefecteux);
            }
            return null;
        }

        /// <summary>
        /// Returns null for a detail that has no `no_detvte` yet, or for one already linked, so the
        /// same original line cannot be returned twice. Otherwise it adds a link row and a return
        /// line that mirrors the original with the quantity negated.
        /// </summary>
        public DetVte AddRetourLien(ContexteMetier ContexteMetier, DetVte detvte, bool ForceDefecteux = false)
        {
            if (detvte.GetNoDetVte() == null) return null;

            TClassTables liens = _LigVte.GetTables("ligvtelien");
            foreach (TClassTable item in ((TClassTable)liens).A_Afficher)
            {
                if ((long)item["no_detvte"] == detvte.GetNoDetVte()) return null;
            }
            liens.AddNewClassTable()["no_detvte"] = detvte.GetNoDetVte();

            DetVte detvteRetour = null;
            // The return line is added by article number when there is one, then by sub-family
            // with argument 1, and otherwise by code.
            if (detvte.GetNoArticle() != null)
                detvteRetour = AddDetail(ContexteMetier, detvte.GetNoArticle().Value, TAction.DevolutionDetail);
            else if (detvte.GetNoSousFamille() != null)
                detvteRetour = AddDetail(ContexteMetier, detvte.GetNoSousFamille(), 1);
            else detvteRetour = AddDetail(ContexteMetier, detvte.Code, TAction.DevolutionDetail);

            detvteRetour.SetVendeur(detvte.GetVendeur());
            // The quantity is negated, while `PV` and `PVT` are copied as they are. `PVT` takes
            // the original's `PVT_Reel` value.
            detvteRetour.QT_Vte = -detvte.QT_Vte;
            detvteRetour.PV = detvte.PV;
            detvteRetour.PVT = detvte.PVT_Reel;
            detvteRetour.Statut = detvte.Statut;

            detvteRetour.Defectueux = detvte.Defectueux;
            // `ForceDefecteux` can only turn the defective mark on. It never clears a mark copied
            // from the original.
            if (ForceDefecteux) detvteRetour.Defectueux = true;

            // Compares magnitudes so that the sign flip does not count. For example, an original
            // `PVT` of 20.00 with `PVT_Reel` 18.00 gives 18 against 20, so the status becomes
            // `PvOrigineDifferent`.
            if (Math.Abs(detvteRetour.PVT) != Math.Abs(detvte.PVT)) detvteRetour.Statut = StatutVte.PvOrigineDifferent;

            detvteRetour._DetVte["ligvtelien"] = detvte.GetNoDetVte();
            return detvteRetour;
        }

        /// <summary>
        /// Deletes only the first link row for this detail whose `no_ligvtelien` is empty, and then
        /// stops. Any other rows are left in place.
        /// </summary>
        private void RemouveNoDetVteLien(long no_detvte)
        {
            foreach (TClassTable item in ((TClassTable)_LigVte.GetTables("ligvtelien")).A_Afficher)
            {
                if ((long)item["no_detvte"] == no_detvte && item["no_ligvtelien"] == null)
                {
                    item.Delete();
                    return;
                }
            }
        }
        public List<long> GetNoDetVteLiens()
        {
            List<long> retour = new List<long>();
            // Lists every displayed link row. A detail appears once for each row that refers to
            // it.
            foreach (TClassTable item in ((TClassTable)_LigVte.GetTables("ligvtelien")).A_Afficher)
            {
                retour.Add((long)item["no_detvte"]);
            }
            return retour;
        }

        /// <summary>
        /// `_NoEntcdeclis` guards against duplicates, so each order gets exactly one `si_lienvte`
        /// row, and the list and the rows stay in step.
        /// </summary>
        public void AddCdeClis(long No_SiEntCdeCli)
        {
            if (!_NoEntcdeclis.Contains(No_SiEntCdeCli))
            {
                _NoEntcdeclis.Add(No_SiEntCdeCli);
                _LigVte.GetTables("si_lienvte").AddNewClassTable()["no_si_entcdecli"] = No_SiEntCdeCli;
            }
        }

        public void Pause()
        {
            _MetierJourneeVente.DebitPause(this);
        }
        public long GetNumeroTmp()
        {
            // Shifts the temporary number left by 14 bits. For example, 3 becomes 3 × 16384 =
            // 49152.
            var retour =  NumeroTmp << 14;
            return retour;
        }
        public void SetMemAttente(bool EnPause)
        {
            IsPause = EnPause;
        }
        public void PauseLog()
        {
            // Logs only for a debit marked as paused with `SetMemAttente`. It writes an audit
            // event for items put on hold and an abandoned-sale record, both carrying the
            // `InfoVente` text.
            if (IsPause)
            {
                ULog.ThreadLog.NF525.AuditFonctionEditeur(FonctionEditeurAuditNF525.FORMES_CADDIE_ArticlesMisEnAttente, InfoVente().ToString());
                ULog.ThreadLog.NF525.Audit320_Abandonvente(InfoVente().ToString(), null);
            }
        }
        public void RecupeLog()
        {
            // Writes the audit event for items recovered from parking, and only when the debit is
            // marked as paused.
            if (IsPause)
            {
                ULog.ThreadLog.NF525.AuditFonctionEditeur(FonctionEditeurAuditNF525.FORMES_Parking_ArticlesRecuperes, InfoVente().ToString());
            }
        }

        public void ReCalculDetaxe()
        {
            // Nothing is recalculated when `ParamsSolPayUse` is on.
            if (_MetierJourneeVente.UserParams.GetBool("ParamsSolPayUse")) return;

            // The positive and the negative tax-free line are handled in turn; a zero amount
            // matches the "+" search. With the floating option on, an amount that is not zero is
            // kept as it is. For example, 12.00 stays, while 0 is replaced by `_CalCulDetaxe()`,
            // negated for the "-" line.
            var regext = RechercherReg(ComportementReglement.DetaxeExtern, "+");
            if (regext != null)
            {
                if (!_ParamsValues.LocalComportement.OptionVente.DetaxeFlottant || regext.Rg == 0)
                    regext.Rg = _CalCulDetaxe();
            }

            regext = RechercherReg(ComportementReglement.DetaxeExtern, "-");
            if (regext != null)
            {
                if (!_ParamsValues.LocalComportement.OptionVente.DetaxeFlottant || regext.Rg == 0)
                    regext.Rg = -_CalCulDetaxe();
            }
        }

        #region mod_reg
        /// <summary>
        /// Reading has a side effect: rows whose `quarantaine` is not `Aucune` are deleted and
        /// never returned. The rows are first copied into a list, so the deletes in the second loop
        /// do not change the sequence being looped over. `SansLui` is left out by `Equals`, and
        /// `QueLesValides` keeps only rows tagged valid.
        /// </summary>
        public List<ModReg> GetModRegs(bool QueLesValides = true, ModReg SansLui = null)
        {
            List<ModReg> retour = new List<ModReg>();
            List<TClassTable> tables = new List<TClassTable>();

            foreach (TClassTable item in ((TClassTable)_LigVte.GetTables("modreg")).A_Afficher)
            {
                tables.Add(item);
            }
            foreach (TClassTable item in tables)
            {
				
                if ((TypeQuarantaine)(int)item["quarantaine"] == TypeQuarantaine.Aucune)
                {
                    ModReg mod = new ModReg(this, item);
                    if ((SansLui == null || !mod.Equals(SansLui)) && (!QueLesValides || mod._TagValide))
                        retour.Add(mod);
                }
                else
				{
                    item.Delete();
				}
            }
            return retour;
        }
        /// <summary>
        /// Only credit-card and credit-payment lines are checked, and a line matches on its
        /// `CP_Carte` number.
        /// </summary>
        public bool IsCPCarteExiste(long No_CP_Carte)
        {
            foreach (ModReg item in GetModRegs())
            {
                if (item.IsReg(ComportementReglement.CarteAvoir) || item.IsReg(ComportementReglement.ReglementAvoir))
                {
                    if (item.MetierCPCarte.GetCPCarteNoCPCarte() == No_CP_Carte) return true;
                }
            }
            return false;
        }
        public bool IsCPCarteExiste(string Code)
        {

            // Leading zeros are stripped before comparing. For example, " 000123 " becomes "123",
            // which must equal `GetCodeCode()` exactly.
            Code = Code.Trim().TrimStart('0');
            foreach (ModReg item in GetModRegs())
            {
                if (item.IsReg(ComportementReglement.CarteAvoir) || item.IsReg(ComportementReglement.ReglementAvoir))
                {
					if (item.MetierCPCarte.GetCodeCode() == Code) return true;
                }
            }
            return false;
        }

        public ModReg AddModReg(string Type_Reg, decimal? Montant = null, decimal? Pourcentage = null, TAction? Action = null, List<DetVte> DetVtes = null)
        {
			// The payment type is lowercased before the lookup. Null is returned when there is no
			// such rule.
			TClassTable ReglementTClassTable = _MetierJourneeVente.TGetReglement(Type_Reg.ToLower());
            if (ReglementTClassTable == null) return null;

            return AddModReg((long)ReglementTClassTable["no_reglement"], Montant, Pourcentage, Action, DetVtes);
        }
        public ModReg AddModReg(ComportementReglement ComportementReglement, decimal? Montant = null, decimal? Pourcentage = null, TAction? Action = null, List<DetVte> DetVtes = null)
        {
            TClassTable ReglementTClassTable = _MetierJourneeVente.TGetReglement(ComportementReglement);
            if (ReglementTClassTable == null) return null;

            return AddModReg((long)ReglementTClassTable["no_reglement"], Montant, Pourcentage, Action, DetVtes);
        }
        /// <summary>
        /// Recalculates the tax-free lines first, then reuses an existing row where a branch finds
        /// one and creates a row otherwise. The amount is then set from `Montant`, from
        /// `Pourcentage`, or by `SetMontant(null)`. Returns null for an unknown rule.
        /// </summary>
        public ModReg AddModReg(long No_Reglement, decimal? Montant = null, decimal? Pourcentage = null, TAction? Action = null, List<DetVte> DetVtes = null)
        {
			ReCalculDetaxe();

            ModReg ModReg = null;
            MetierJourneeVente.Reglement Reglement = _MetierJourneeVente.GetReglement(No_Reglement);
            if (Reglement == null) return null;

            // For tax-free refunds, a missing amount is computed and its sign is forced by
            // `SignMoins`, so 15 becomes -15 when that flag is set. The "+" row is looked for
            // first and the "-" row second. The amount given is written to the row found again
            // after the branches.
            if (Reglement.TypeReglement == ComportementReglement.DetaxeExtern)
            {
				if (Montant == null) Montant = _CalCulDetaxe();
                if ((Reglement.ComportementReglement & ComportementReglement.SignMoins) == ComportementReglement.SignMoins) Montant = Math.Abs(Montant.Value) * -1; else Montant = Math.Abs(Montant.Value);

                ModReg = RechercherReg(ComportementReglement.DetaxeExtern, "+");
				if (ModReg != null)
				{
					if (!_ParamsValues.LocalComportement.OptionVente.DetaxeFlottant || ModReg.Rg == 0)
                        ModReg.Rg = Montant.Value;
				}
				else
				{
                    ModReg = RechercherReg(ComportementReglement.DetaxeExtern, "-");
					if (ModReg != null && (!_ParamsValues.LocalComportement.OptionVente.DetaxeFlottant || ModReg.Rg == 0))
                        ModReg.Rg = Montant.Value;
				}
            }
            else if ((Reglement.ComportementReglement & (ComportementReglement)4) != 0)
            {
				ModReg = RechercherReg(Reglement.Type_Reg);
                if (ModReg != null)
                    if (ModReg.IsRemiseManuel && (DetVtes != null || ModReg.DetVtes != null))
						ModReg = null;
            }
            else if (Reglement.TypeReglement == ComportementReglement.Client)
            {
				// A customer-account amount that is null or not negative reuses the "+" row. A
				// negative amount reuses the "-" row.
				if (Montant == null || Montant.Value >= 0) ModReg = RechercherReg(ComportementReglement.Client, "+");
                else if (Montant != null && Montant.Value < 0) ModReg = RechercherReg(ComportementReglement.Client, "-");
			}

            if (ModReg == null)
            {
                // A new row takes the rule's `no_reglement` and is linked to the rule's
                // `rev_reglement` table. `RechercherReg` reads the flags and type from that table.
                ModReg = new ModReg(this, _LigVte.GetTables("modreg").AddNewClassTable());
                ModReg._ModReg.GetTable("rev_reglement").LienTClassTable(Reglement._Reglement.GetTable("rev_reglement"));
                ModReg._ModReg["no_reglement"] = Reglement._Reglement["no_reglement"];
            }

            ModReg.DetVtes = DetVtes;
            if (Montant != null)
                ModReg.Rg = Montant.Value;
            else if (Pourcentage != null)
            {
                ValidePromo(true);
                // The percentage applies to `GetTotalDetail()`, read after `ValidePromo(true)`.
                // For example, a total of 80.00 at 15 gives 12.00 before the discount rounding.
                ModReg.Rg = _MetierJourneeVente.GetArrondiRemise().Round((GetTotalDetail() * Pourcentage.Value / 100), _ParamsValues.LocalComportement.TailleDecimal);
            }
            else
            {
                ValidePromo(true);
                ModReg.SetMontant(null);
            }

            // Only a non-zero amount marks the row valid. A zero amount leaves the valid tag as it
            // was, so such a row may stay out of `GetModRegs()`.
            if (ModReg.Rg != 0) ModReg.TagValide = true; 

            // Lines tied to specific articles make the per-article discounts recompute.
            if (ModReg.DetVtes != null)
                Calcule_Remise_Article();
            return ModReg;
        }

        /// <summary>
        /// Sums the amounts of valid lines, leaving out `SansLui`.
        /// </summary>
        public decimal GetTotalReg(ModReg SansLui = null)
        {
            decimal retour = 0;
            foreach (ModReg item in GetModRegs(true,SansLui))
            {
                if (SansLui == null || !item.Equals(SansLui)) retour += item.Rg;
            }

            return retour;
        }

        /// <summary>
        /// Adds only negative amounts and skips customer, positive customer, cooperative and TVA
        /// lines. For example, lines of +50, -20 and a customer line of -5 give -20.
        /// </summary>
        public decimal GetTotalRegNegatif(ModReg SansLui = null)
        {
            decimal retour = 0;
            foreach (ModReg item in GetModRegs(true, SansLui))
            {
                if ((SansLui != null && item.Equals(SansLui))) continue;

                switch (item.TypeReglement)
                {
                    case ComportementReglement.Client:
                    case ComportementReglement.ClientPositif:
                    case ComportementReglement.Cooperative:
                    case ComportementReglement.TVA:
                        continue;
                }
                if ((decimal)item._ModReg["rg"] < 0)
                    retour += (decimal)item._ModReg["rg"];
            }
            return retour;
        }

        /// <summary>
        /// Walks the `modreg` table itself rather than `A_Afficher`, with no quarantine or validity
        /// filter. It returns the first row whose masked flags equal those of `RC` and whose flags
        /// also contain every bit of `autre`.
        /// </summary>
        public ModReg RechercherReg(ComportementReglement RC, ComportementReglement autre)
        {
            foreach (TClassTable item in (TClassTable)_LigVte.GetTables("modreg"))
            {
                ComportementReglement flag2 = (ComportementReglement)(int)item.GetTable("rev_reglement")["flag"];
                if ((flag2 & (ComportementReglement)(133693440)) == ((ComportementReglement)(RC) & (ComportementReglement)(133693440)))
                {
                    if ((flag2 & autre) == autre)
                    {
                        return new ModReg(this, item);
                    }
                }
            }
            return null;
        }
		/// <summary>
		/// "+" matches amounts of 0 or more and "-" matches 0 or less, so a zero row matches both.
		/// Any other `Type` takes the first row whose masked flags match.
		/// </summary>
		public ModReg RechercherReg(ComportementReglement RC, string Type = null)
		{
			foreach (TClassTable item in (TClassTable)_LigVte.GetTables("modreg"))
			{
				if (((ComportementReglement)(int)item.GetTable("rev_reglement")["flag"] & (ComportementReglement)(133693440)) == ((ComportementReglement)(RC) & (ComportementReglement)(133693440)))
				{
					if (Type == "+")
					{
						if ((decimal)item["rg"] >= 0)
						{
							return new ModReg(this, item);
						}
					}
					else if (Type == "-")
					{
						if ((decimal)item["rg"] <= 0)
						{
							return new ModReg(this, item);
						}
					}
					else
					{
						return new ModReg(this, item);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Exact, case-sensitive match on the rule's `type_reg`, taking the first row in table
		/// order.
		/// </summary>
		public ModReg RechercherReg(string Type)
		{
			foreach (TClassTable item in (TClassTable)_LigVte.GetTables("modreg"))
			{
				if ((string)item.GetTable("rev_reglement")["type_reg"] == Type)
				{
					return new ModReg(this, item);
				}
			}
			return null;
		}

        public ModReg RechercherRemise(ComportementReglement Remise)
        {
            // Returns null unless the request carries the `PreReglement` bits, or its masked flags
            // equal one of the three manual discount kinds.
            if ((Remise & (ComportementReglement.PreReglement)) != (ComportementReglement.PreReglement) &&
                ((Remise & (ComportementReglement)(133693440)) != (ComportementReglement.RemiseManuelle)) &&
                ((Remise & (ComportementReglement)(133693440)) != (ComportementReglement.RemiseManuelleCooperative)) &&
                ((Remise & (ComportementReglement)(133693440)) != (ComportementReglement.RemiseManuellePourcentage)))
                return null;

            foreach (TClassTable item in (TClassTable)_LigVte.GetTables("modreg"))
            {
                if (((ComportementReglement)(int)item.GetTable("rev_reglement")["flag"] & (ComportementReglement)(133693440)) == ((ComportementReglement)(Remise) & (ComportementReglement)(133693440)))
                {
                    return new ModReg(this, item);
                }
            }
            return null;
        }

        public void Remove(ModReg ModReg)
        {
            // Removal is left to the `ModReg` itself.
            ModReg.Remove();
        }
        #endregion
    }
}
