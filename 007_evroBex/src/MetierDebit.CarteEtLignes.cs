/*
 * Handles a point-of-sale sale: it loads a loyalty card with its vouchers and account credits,
 * totals the points and gift rewards in use, and adds sale lines. Lines can be added by article
 * number, barcode, model and size, or product subfamily. The lookup overloads all end in the
 * private AddDetail, which reads the catalogue rows, sets taxes, picks an automatic markdown or a
 * return price, and applies the status and quantity implied by the TAction flags. GetDetVtes is
 * the shared reader behind most totals; each call rebuilds _DicVte and deletes rows that are not
 * in the DemandeValidation quarantine state. Gift rewards live in two places, the InfoCadeaux of
 * sale lines and the InfoCadeaux of the single AutreRegle payment, and the gift methods read or
 * reset both.
 */
using ralrifen_Clients;
using ralrifen_GestionStock;
using QueVeuxTu = ralrifen_GestionStock.QueVeuxTu;
using ralrifen_Systeme;
using RepCommon;
using RepGestionBase;
using RepGestionSQL;
using RepMetier;
using System;
using System.Collections.Generic;
using TemplateObjet;
using logger;


namespace evroBex
{
    public partial class MetierDebit : CMetier
    {
        /// <summary>
        /// Clears the current client, then loads cards by the first criterion that is set, in this
        /// order: No_Membre, No_FamilleClient, CodeCarte, Mail, then No_Carte. Later criteria are
        /// ignored once one matches. Only the first card of the result gets its vouchers, credits,
        /// recent tickets and CP cards loaded, using the sale date of the current trading day.
        /// </summary>
        public List<MetierCarteClient> LoadFromCarteClient(ContexteMetier ContexteMetier, long? No_FamilleClient = null,
                                                                                         long? No_Membre = null,
                                                                                         long? No_Carte = null,
                                                                                         string CodeCarte = null,
                                                                                         string Mail = null)
        {
            ClearClient();
            List<MetierCarteClient> ListCarte = new List<MetierCarteClient>(); // no criterion given: no card
            if (No_Membre != null)
            {
                ListCarte = MetierCarteClient.LoadFromCarteClient(ContexteMetier, No_Membre: No_Membre);
            }
            else if (No_FamilleClient != null)
            {
                ListCarte = MetierCarteClient.LoadFromCarteClient(ContexteMetier, No_FamilleClient: No_FamilleClient);
            }
            else if (CodeCarte != null)
            {
                ListCarte = MetierCarteClient.LoadFromCarteClient(ContexteMetier, CodeCarte: CodeCarte);
            }
            else if (Mail != null)
            {
                ListCarte = MetierCarteClient.LoadFromCarteClient(ContexteMetier, Email: Mail);
            }
            else if (No_Carte != null)
            {
                // A card number identifies a single card, so the single result is wrapped in a
                // list to give every branch the same return shape.
                ListCarte = new List<MetierCarteClient>();
                ListCarte.Add(MetierCarteClient.LoadFromCarteClient(ContexteMetier, No_Carte.Value));
            }

            if (ListCarte != null && ListCarte.Count > 0)
            {
                // The detail load is keyed on the first card only; any further cards are returned
                // to the caller but their vouchers and credits are not read here.
                _LectureBonEtCarteCP(ContexteMetier, ListCarte[0], _MetierJourneeVente.GetEntVteDateVte());
            }

            return ListCarte;
        }

        /// <summary>
        /// Does nothing for non-member cards. For members it refreshes the card meta-data only when
        /// a sale date exists, then reads the four collections tied to the card's member numbers.
        /// </summary>
        private void _LectureBonEtCarteCP(ContexteMetier ContexteMetier, MetierCarteClient MetierCarteClient, DateTime? date_vte)
        {
            if (MetierCarteClient.IsMembre())
            {
                if (date_vte != null)
                {
                    MetierCarteClient.LoadMetaCarte(ContexteMetier, date_vte.Value);
                }
                // All four queries use the member numbers from the meta-card, so LoadMetaCarte
                // must run first when a date is known.
                ListeBons listeBons = LoadListeBons(ContexteMetier, MetierCarteClient.GetMetaCartNoMembres());
                EnComptes enCompte = LoadEnComptes(ContexteMetier, MetierCarteClient.GetMetaCartNoMembres());
                List<Recent> recent = LoadTicketRecent(ContexteMetier, date_vte, MetierCarteClient.GetMetaCartNoMembres());
                List<MetierCPCarte> CPCarte = LoadListCPCarte(ContexteMetier, MetierCarteClient.GetMetaCartNoMembres());
                // The queries run before the lock, so it is held only while the four fields are
                // swapped; they are replaced together, never one at a time.
                lock (this)
                {
                    _ListeBons = listeBons;
                    _EnComptes = enCompte;
                    _ListeCPCarte = CPCarte;
                    _ListRecent = recent;
                }
            }
        }

        /// <summary>
        /// Retour les points offert à la carte
        /// </summary>
        /// <returns></returns>
        public int GetTotalPoint()
        {
            // The result depends on the card type. A permanent card returns the accumulated
            // _Totalpoint. A floating card adds the floating points still remaining at the sale
            // date. With no card, or any other card type, the result is 0.
            int points = 0;
            if (IsCarte())
            {
                switch (MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().ActionCarte)
                {
                    case TypeCarte.Permanente:
                        return _Totalpoint;

                    case TypeCarte.Flottante:
                        return (_Totalpoint + MetierCarteClient.GetMetaCartePointFlottantRestant(_MetierJourneeVente.GetEntVteDateVte()));
                }
            }
            return points;
        }

        /// <summary>
        /// Retour les points utilisé via les cadeaux cumulable, Bon cheque, en comptes
        /// </summary>
        /// <returns></returns>
        public int GetTotalPointUse()
        {
            // Sums the points used by gift lines as quantity times the points per gift, so two
            // lines of quantity 2 at 50 points give 200. It then adds the points of the gift held
            // on the AutreRegle payment. Returns 0 when no card is attached.
            int points = 0;
            if (IsCarte())
            {
                foreach (DetVte detVente in GetDetVtes())
                {
                    if (detVente.InfoCadeaux != null)
                    {
                        points += (detVente.QT_Vte * detVente.InfoCadeaux.Point);
                    }
                }

                ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
                 if (reg != null && reg.InfoCadeaux != null)
                {
                    // A voucher cheque always counts. Any other payment gift counts only when it
                    // is not deactivated and its tag is valid.
                    if (reg.InfoCadeaux.cheque || (!reg.Desactivation && reg.TagValide))
                    {
                        points += reg.InfoCadeaux.Point;
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Counts gift units across all lines whatever the card state, so it can be non-zero even
        /// when IsCarte is false.
        /// </summary>
        public int GetTotalArticleCadeaux()
        {
            int QT_Vte = 0;
            foreach (DetVte detVente in GetDetVtes())
            {
                if (detVente.InfoCadeaux != null)
                {
                    QT_Vte += detVente.QT_Vte;
                }
            }
            return QT_Vte;
        }


        /// <summary>
        /// Returns the fixed amount of the voucher on the AutreRegle payment, or 0 when there is no
        /// such payment, no gift, no amount, or the tag is not valid.
        /// </summary>
        public decimal GetTotalMontanBonCadeaux()
        {
            decimal Montant = 0;
            ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
            if (reg != null && reg.InfoCadeaux != null && reg.TagValide && reg.InfoCadeaux.Montant != null)
            {
                Montant += reg.InfoCadeaux.Montant.Value;
            }
            return Montant;

        }

        /// <summary>
        /// Same conditions as the amount total, but for the percentage voucher; for example a 10
        /// percent voucher with a valid tag returns 10.
        /// </summary>
        public decimal GetTotalP100BonCadeaux()
        {
            decimal P100 = 0;
            ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
            if (reg != null && reg.InfoCadeaux != null && reg.InfoCadeaux.Pourcentage != null && reg.TagValide)
            {
                P100 = reg.InfoCadeaux.Pourcentage.Value;
            }
            return P100;

        }

        /// <summary>
        /// Only detaches the gift from the AutreRegle payment; gift sale lines are left in place,
        /// unlike ResetCadeaux.
        /// </summary>
        public void RemoveCadeauBon()
        {
            ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
            if (reg != null && reg.InfoCadeaux != null)
            {
                reg.InfoCadeaux = null;
            }
        }


        /// <summary>
        /// Attaches a voucher cheque to the existing AutreRegle payment. An amount wins over a
        /// percentage if both are given, and passing neither clears the payment's gift. Without an
        /// AutreRegle payment the call has no effect.
        /// </summary>
        public void AddCadeauBonEnFin(decimal? montant = null, decimal? P100 = null)
        {

            ralrifen_Clients.MetierCarteClient.InfoCadeaux infoCadeaux = new ralrifen_Clients.MetierCarteClient.InfoCadeaux();

            ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
            if (reg == null)
            {
                return;
            }


            // A fresh InfoCadeaux replaces any earlier one, so previous points or validity data on
            // the payment are not carried over.
            if (montant != null)
            {
                infoCadeaux.Montant = montant;
                infoCadeaux.cheque = true;
                reg.InfoCadeaux = infoCadeaux;
            }
            else if (P100 != null)
            {
                infoCadeaux.Pourcentage = P100;
                infoCadeaux.cheque = true;
                reg.InfoCadeaux = infoCadeaux;
            }
            else
            {
                reg.InfoCadeaux = null;
            }
        }

        /// <summary>
        /// True when a card is attached and either some line carries a gift, or the AutreRegle
        /// payment has a gift with an amount or a percentage. Payment gifts holding only points do
        /// not count here.
        /// </summary>
        public bool IsCadeauxEnCours()
        {
            if (IsCarte())
            {
                foreach (DetVte detVente in GetDetVtes())
                {
                    if (detVente.InfoCadeaux != null)
                    {
                        return true;
                    }
                }

                ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
                if (reg != null)
                {
                    if (reg.InfoCadeaux != null && (reg.InfoCadeaux.Montant != null || reg.InfoCadeaux.Pourcentage != null))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks only at the cheque flag of the payment gift and does not check for a card, unlike
        /// IsCadeauxEnCours.
        /// </summary>
        public bool IsBonCadeaux()
        {
            ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
            if (reg != null && reg.InfoCadeaux != null && reg.InfoCadeaux.cheque)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Retourne les cadeaux encours
        /// </summary>
        /// <returns></returns>
        public List<MetierCarteClient.InfoCadeaux> GetCadeaux()
        {
            // Starts from the gifts offered by the card. For permanent cards it appends a copy of
            // the voucher cheque used in this sale, so callers see both offered and used rewards
            // in one list.
            List<MetierCarteClient.InfoCadeaux> infoCadeaux = new List<MetierCarteClient.InfoCadeaux>();

            //gestion des cartes
            if (IsCarte())
            {
                infoCadeaux.AddRange(MetierCarteClient.Cadeaux);

                //Voir si il y a une utilisation de bon cheques client dans la vente
                if (MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().ActionCarte == TypeCarte.Permanente)
                {
                    ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
                    if (reg != null && reg.InfoCadeaux != null && reg.InfoCadeaux.cheque == true)
                    {
                        MetierCarteClient.InfoCadeaux CadeauxTMP = new MetierCarteClient.InfoCadeaux();
                        CadeauxTMP.Pourcentage = reg.InfoCadeaux.Pourcentage;
                        CadeauxTMP.Montant = reg.InfoCadeaux.Montant;
                        // The copy is marked with -1 points and the cheque flag, which sets it
                        // apart from the card's own gifts that carry real point values.
                        CadeauxTMP.Point = -1;
                        CadeauxTMP.cheque = true;
                        infoCadeaux.Add(CadeauxTMP);
                    }
                }
            }

            return infoCadeaux;
        }


        /// <summary>
        /// Tri des cartes
        /// </summary>
        /// <param name="Cartes"></param>
        /// <param name="CarteValide"></param>
        /// <param name="CarteMagasin"></param>
        /// <param name="AutreCarte"></param>
        public void TriDesCarte(ContexteMetier Contexte, List<MetierCarteClient> Cartes, out List<MetierCarteClient> CarteValide, out List<MetierCarteClient> CarteMagasin, out List<MetierCarteClient> AutreCarte)
        {
            // The store number and sale date of the current trading day are passed so validity is
            // judged against this sale rather than the current clock.
            MetierCarteClient.TriDesCartes(Contexte, Cartes, out CarteValide, out CarteMagasin, out AutreCarte, _MetierJourneeVente.GetEntVteNoMagasin(), _MetierJourneeVente.GetEntVteDateVte());
        }

        public bool IsCarteValide()
        {
            // Requires an attached card; card validity is checked for this store at the sale date.
            return IsCarte() && MetierCarteClient.IsCarteValide(MetierJourneeVente.GetEntVteNoMagasin(), MetierJourneeVente.GetEntVteDateVte());
        }


        /// <summary>
        /// Récupère les détails de la vente
        /// </summary>
        /// <returns></returns>
        public List<DetVte> GetDetVtes()
        {
            // Returns the lines of the sale and, as a side effect, rebuilds _DicVte with the
            // quantity per article. Rows in any other quarantine state are deleted, so every
            // caller of this method also purges them.
            List<DetVte> result = new List<DetVte>();
            _DicVte.Clear();
            foreach (var i in ((TClassTable)_LigVte.GetTables("detvte")).A_Afficher)
            {
                var dv = i;


                // Only rows awaiting validation are kept; this is the single filter applied before
                // lines are counted.
                if ((TypeQuarantaine)dv["quarantaine"] == TypeQuarantaine.DemandeValidation)
                {
                    DetVte detvte = new DetVte(this, i);
                    result.Add(detvte);
                    var a = dv.GetTable("article");
                    // Lines with no article key, and lines marked for deletion, are returned in
                    // the list but left out of the per-article totals.
                    if (a.IsPrimaryKey && ((OpMaj)dv["maj"]) != OpMaj.Supprimer)
                    { 
                        long no_article = (long)a["no_article"];
                        // Quantities of the same article are summed, so two lines of article 42
                        // with quantities 1 and 2 leave _DicVte[42] = 3, and a return line of -1
                        // lowers it.
                        if (_DicVte.ContainsKey(no_article))
                        {
                            _DicVte[no_article] += detvte.QT_Vte;
                        }
                        else
                        {
                            _DicVte.Add(no_article, detvte.QT_Vte);
                        }
                    }
                }
                else
                {
                    i.Delete();
                }
            }
            return result;
        }

        /// <summary>
        /// Foncton d'ajout de ligne dans la vente, via un No_Article, Action via l'enumeration TAction
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="No_Article"></param>
        /// <param name="Qte"></param>
        /// <param name="Action"></param>
        /// <returns></returns>
        public DetVte AddDetail(ContexteMetier ContexteMetier, long No_Article, QueVeuxTu.TAction Action, int Qte = 1, decimal? Pv = null)
        {
            // Model and size start at 0, and the code at null, so an article with no type 0 code
            // passes 0 and 0 to the next overload instead of failing.
            long no_critmod = 0;
            long no_libtaille = 0;
            string code = null;
            // on recherche le critmod et  le libetaille
            ContexteMetier.SQLReader($@"SELECT a.no_critmod, a.no_libtaille, c.code 
                        FROM article as a LEFT JOIN critcode AS cc ON(a.no_critmod = cc.no_critmod and a.no_libtaille = cc.no_libtaille) LEFT JOIN code AS c USING(no_code) WHERE c.type = 0 and a.no_article = {No_Article} LIMIT 1", d =>
                        {
                            // Reads the first matching row only. The WHERE clause on c.type drops
                            // rows where the code join found nothing, which is why a missing code
                            // leaves the defaults in place.
                            no_critmod = d.DataReader.GetInt64(0);
                            no_libtaille = d.DataReader.GetInt64(1);
                            code = d.DataReader.GetString(2);
                        });

            // Passes through the public model-and-size overload, which sets no article, so the
            // private method resolves the article again from the model and size within the current
            // store.
            return AddDetail(ContexteMetier, no_critmod, no_libtaille, code, Action, Qte, Pv);
        }


        /// <summary>
        /// Foncton d'ajout de ligne dans la vente, via un code barre
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="Code"></param>
        /// <param name="Qte"></param>
        /// <param name="Action"></param>
        /// <returns></returns>
        public DetVte AddDetail(ContexteMetier ContexteMetier, string Code, QueVeuxTu.TAction Action, int Qte = 1, decimal? Pv = null)
        {
            // Leading zeros and surrounding spaces are stripped before lookup, so " 000123 " is
            // searched as "123". A code made only of zeros or blanks becomes empty and is
            // rejected.
            Code = Code.Trim().TrimStart('0');
            if (Code == "")
            {
                throw new UEG_Exception(RALRIFENContexutel.Saisi_Code_Vide);
            }
            // These stay null when the code matches no article. The line is then built without
            // model data and takes the default tax group.
            long? no_critmod = null;
            long? no_libtaille = null;

            // on recherche le critmod et  le libetaille
            ContexteMetier.SQLReader($@"SELECT a.no_critmod, a.no_libtaille, c.code 
                        FROM article as a LEFT JOIN critcode AS cc ON(a.no_critmod = cc.no_critmod and a.no_libtaille = cc.no_libtaille) LEFT JOIN code AS c USING(no_code) WHERE (c.type = 0 or c.type = 1 or c.type = 2) and c.code = '{Code.Replace("'", "''")}' LIMIT 1", d =>
             {
                 // Code types 0, 1 and 2 are accepted here, while the article-number overload
                 // reads only type 0. Single quotes are doubled to keep the code a valid SQL
                 // literal.
                 no_critmod = d.DataReader.GetInt64(0);
                 no_libtaille = d.DataReader.GetInt64(1);
             });
            

            // The cleaned code, not the scanned text, is stored on the line.
            return AddDetail(ContexteMetier, no_critmod, no_libtaille, Code, Action, Qte, Pv);
        }

        /// <summary>
        /// Foncton d'ajout de ligne dans la vente, via un No_Critmod, No_LibTaille Action via l'enumeration TAction
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="No_Critmod"></param>
        /// <param name="No_LibTaille"></param>
        /// <param name="Qte"></param>
        /// <param name="Action"></param>
        /// <returns></returns>
        public DetVte AddDetail(ContexteMetier ContexteMetier, long? No_Critmod, long? No_LibTaille, string Code = null, QueVeuxTu.TAction Action = QueVeuxTu.TAction.Vente, int Qte = 1, decimal? Pv = null)
        {
            // Public entry point for model and size. It passes a null article so the private
            // overload looks the article up from the model and size in the current store.
            return AddDetail(ContexteMetier, No_Critmod, No_LibTaille, null, Code, Action, Qte, Pv);
        }



        /// <summary>
        /// Foncton d'ajout de ligne dans la vente, via un No_Critmod, No_LibTaille Action via l'enumeration TAction
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="No_Critmod"></param>
        /// <param name="No_LibTaille"></param>
        /// <param name="Qte"></param>
        /// <param name="Action"></param>
        /// <returns></returns>
        private DetVte AddDetail(ContexteMetier ContexteMetier, long? No_Critmod, long? No_LibTaille, long? no_article, string Code = null, QueVeuxTu.TAction Action = QueVeuxTu.TAction.Vente, int Qte = 1, decimal? Pv = null)
        {
            // A new detail row is added to the sale before any lookup, so the line exists even if
            // later reads find nothing.
            TClassTable ligvte = _LigVte.GetTables("detvte").AddNewClassTable();
            long? noGrpTaxe = null;

            if (No_Critmod != null)
            {
                // When only model and size are known, the article of this store is resolved. Its
                // smallest code of type 0 or 1 is taken, lower-cased, unless a code was already
                // supplied. If several articles match, the last row read is kept.
                if (No_LibTaille != null && no_article == null)
                {
                    ContexteMetier.SQLReader($"SELECT a.no_article, min(co.code) " +
                                             $"FROM article as a LEFT JOIN critcode AS c ON(a.no_critmod = c.no_critmod " +
                                             $"and a.no_libtaille = c.no_libtaille) LEFT JOIN code as co USING(no_code) " +
                                             $"WHERE a.no_magasin = { _MetierJourneeVente.GetEntVteNoMagasin()} " +
                                             $"AND a.no_critmod = {No_Critmod} " +
                                             $"AND a.no_libtaille = {No_LibTaille} and co.type <= 1 " +
                                             $"GROUP BY a.no_article", (d) =>
                                             {
                                                 no_article = d.DataReader.GetInt64(0);
                                                 if(Code == null)
                                                     Code = d.DataReader.GetString(1).ToLower();
                                             });
                }

                // With an article the full article row is read; with only a size, just the size
                // label is loaded under the article node so the line can still show it.
                if (no_article != null)
                {
                    ligvte.GetTable("article").Read(ContexteMetier, new ChampWhere("article", $"article.no_article = {no_article.Value}"));
                }
                else if (No_LibTaille != null)
                {
                    ligvte.GetTable("article").GetTable("libtaille").Read(ContexteMetier, new ChampWhere("libtaille", $"libtaille.no_libtaille = {No_LibTaille.Value}"));
                }
                // The model behind the model criterion supplies the subfamily for the vterfs read,
                // the tax group and the collection, so these three reads depend on the critmod
                // read succeeding first.
                TClassTable critm = ligvte.GetTable("critmod");
                critm.Read(ContexteMetier, new ChampWhere("critmod", $"critmod.no_critmod = {No_Critmod}"));
                TClassTable modele = critm.GetTable("modele");
                
                ligvte.GetTable("vterfs").Read(ContexteMetier, new ChampWhere("vterfs", $"vterfs.no_sous_famille = {modele["no_sous_famille"]}"));
                noGrpTaxe = (long)modele["no_groupe_taxe"];

                ligvte["no_collection"] = critm["no_collection"]; // collection du modele
                object ecotaxeht = modele["ecotaxeht"];
                decimal ecotaxeht_echtax = ecotaxeht == null ? 0 : (decimal)ecotaxeht;
            }
            else
            {
                // Lines without a model take the tax group from the local settings. A value that
                // cannot be converted to a number falls back to the fixed group.
                try
                {
                    noGrpTaxe = Convert.ToInt64(ContexteMetier.UserParams.LocalComportement.TaxeDefault);
                }
                catch
                {
                    noGrpTaxe = 16384L;
                }
            }


            // These hold the return prices from PVS_P and PVS_A. They stay 0 unless a return
            // action is requested on a known article, and are stored as pvs_p and pvs_a.
            decimal QUESJECHERCHE = 0;
            decimal QUESJECHERCHEp = 0;


            DetVte detV = new DetVte(this, ligvte);
            detV.SetVendeur(GetVendeur());



            // Set Taxe
            ligvte["taxe1"] = _MetierJourneeVente.GetTaxe(noGrpTaxe.Value);
            // The tax rates and VAT code are copied onto the row from the trading day's table for
            // the chosen group, so later changes to that table do not affect an existing line.
            ligvte["taxe1_1"] = _MetierJourneeVente.GetTaxe1(noGrpTaxe.Value);
            ligvte["taxe1_2"] = _MetierJourneeVente.GetTaxe1_2(noGrpTaxe.Value);
            ligvte["taxe2"] = _MetierJourneeVente.GetTaxe2(noGrpTaxe.Value);
            ligvte["code_tva"] = _MetierJourneeVente.GetCodeTva(noGrpTaxe.Value);

            detV.QT_Vte = Qte;
            detV.Statut = StatutVte.Normal;
            detV.Defectueux = false;
            ligvte["issoldeauto"] = false;
            ligvte["pvsauto"] = 0.0M;

            // Filtrage runs after the defaults are set but before prices and statuses, so the
            // pricing below can override what it sets on those fields.
            Filtrage(ContexteMetier, detV);


            //Ce qui existe dans la table article du produit
            if (no_article != null)
            {
                // The article row is read again here even if it was read above, so prices come
                // from a fresh read.
                ligvte.GetTable("article").Read(ContexteMetier, new ChampWhere("article", $"article.no_article = {no_article}"));
                //les valeurs sont en PvHT ou PvTTC
                if (_MetierJourneeVente._MetierMagasin.GetMagasinEnPvht() == true)
                {
                    // A store working in pre-tax prices fills the unit pre-tax price, treating a
                    // missing value as 0. Other stores fill the tax-inclusive price from pva.
                    if (ligvte.GetTable("article")["pvaht"] != null) detV.PvUHT =
                    (decimal)ligvte.GetTable("article")["pvaht"];
                    else
                        detV.PvUHT = 0;
                }
                else
                {
                    detV.PV = (decimal)ligvte.GetTable("article")["pva"];
                }

                //si c'est un retour on vas cherche les soldes au tarif et à l'anciens pour affecter 
                //les bon taux
                if ((Action & QueVeuxTu.TAction.Retour) == QueVeuxTu.TAction.Retour)
                {
                    QUESJECHERCHE = PVS_P(ContexteMetier, no_article.Value, false); //prix tarif
                    QUESJECHERCHEp = PVS_A(ContexteMetier, no_article.Value, false); //prix anciens

                }
                //si c'est un retour promo on vas chercher les soldes Promo
                else if ((Action & QueVeuxTu.TAction.RetourPromo) == QueVeuxTu.TAction.RetourPromo)
                {
                    QUESJECHERCHE = PVS_P(ContexteMetier, no_article.Value, true);//prix tarif
                    QUESJECHERCHEp = PVS_A(ContexteMetier, no_article.Value, true);//prix anciens
                }


                else if ((Action & QueVeuxTu.TAction.Bloquer) == QueVeuxTu.TAction.Bloquer)
                {
                    // A blocked article is stopped with a sale price of 0, and no markdown is
                    // looked up.
                    detV.Statut = StatutVte.Stoppe;
                    detV.PVS = 0;
                }
                else
                {
                    // Both automatic markdowns are read for the sale date. When both exist the
                    // lower price is kept and the other is zeroed: a tarif of 30 against a promo
                    // of 25 keeps the promo at 25, while a tarif of 20 against a promo of 25 keeps
                    // the tarif.
                    decimal Tarif = P_PVS(ContexteMetier, no_article.Value);
                    decimal Promo = P_PVP(ContexteMetier, no_article.Value);

                    if (Tarif != 0 && Promo != 0)
                    {
                        if (Tarif <= Promo)
                            Promo = 0;
                        else
                            Tarif = 0;
                    }

                    // An automatic markdown marks the line as sale or promotion, sets its price,
                    // and records it in issoldeauto and pvsauto. These record that the markdown
                    // was applied by the system rather than typed in.
                    if (Tarif != 0)
                    {
                        detV.Statut = StatutVte.Solde;
                        detV.PVS = Tarif;
                        ligvte["issoldeauto"] = true;
                        ligvte["pvsauto"] = Tarif;
                    }
                    else if (Promo != 0)
                    {
                        detV.Statut = StatutVte.Promotion;
                        detV.PVS = Promo;
                        ligvte["issoldeauto"] = true;
                        ligvte["pvsauto"] = Promo;
                    }
                }
            }
            else if ((Action & QueVeuxTu.TAction.Bloquer) == QueVeuxTu.TAction.Bloquer)
            {
                // A blocked line with no article is also stopped at price 0.
                detV.Statut = StatutVte.Stoppe;
                detV.PVS = 0;
            }

            ligvte["code"] = Code?.Trim();
            ligvte["pvs_p"] = QUESJECHERCHE;
            ligvte["pvs_a"] = QUESJECHERCHEp;
            // A price given by the caller overrides the catalogue price, in pre-tax or
            // tax-inclusive form according to the store setting, but it does not clear a markdown
            // already set.
            if (Pv != null)
            {
                if (_MetierJourneeVente._MetierMagasin.GetMagasinEnPvht() == true)
                    detV.PvUHT = (decimal)Pv;
                else
                    detV.PV = (decimal)Pv;
            }
            // The time is stored in UTC, not local store time.
            ligvte["heure"] = DateTime.UtcNow;
            detV.GroupeEdit = _GroupeEdit;
            // Unlike the bit-mask tests above, this switch matches the whole action value. Any
            // combination not listed, including plain Vente and Bloquer, leaves the quantity and
            // status set earlier unchanged.
            switch (Action)
            {
                case QueVeuxTu.TAction.Negatif:
                    detV.QT_Vte = -1;
                    break;

                //cas retour tarif on revient sur le solde TARIF
                case QueVeuxTu.TAction.Retour:
                    // A plain return applies the tarif return price first and falls back to the
                    // old price. It does so only when no markdown is on the line, then forces the
                    // sale status.
                    if (!detV.IsSoldeOrPromo)
                        if (QUESJECHERCHE != 0)
                            detV.PVS = QUESJECHERCHE;
                        else if (QUESJECHERCHEp != 0)
                            detV.PVS = QUESJECHERCHEp;

                    detV.Statut = StatutVte.Solde;
                    break;

                // A negative return reverses the preference: the old price is tried before the
                // tarif price. The quantity becomes -1 so the line subtracts from totals.
                case QueVeuxTu.TAction.Retour | QueVeuxTu.TAction.Negatif:
                    if (!detV.IsSoldeOrPromo)
                        if (QUESJECHERCHEp != 0)
                            detV.PVS = QUESJECHERCHEp;
                        else if (QUESJECHERCHE != 0)
                            detV.PVS = QUESJECHERCHE;

                    detV.QT_Vte = -1;
                    detV.Statut = StatutVte.Solde;
                    break;

                //cas retour promotion on revient sur le solde Promo
                case QueVeuxTu.TAction.RetourPromo:
                    // A promotion return takes the promotion return prices in the same order as a
                    // plain return, but leaves the line with the promotion status.
                    if (!detV.IsSoldeOrPromo)
                        if (QUESJECHERCHE != 0)
                            detV.PVS = QUESJECHERCHE;
                        else if (QUESJECHERCHEp != 0)
                            detV.PVS = QUESJECHERCHEp;

                    detV.Statut = StatutVte.Promotion;
                    break;

                // A negative promotion return prefers the old price and sets the quantity to -1.
                case QueVeuxTu.TAction.RetourPromo | QueVeuxTu.TAction.Negatif:
                    if (!detV.IsSoldeOrPromo)
                        if (QUESJECHERCHEp != 0)
                            detV.PVS = QUESJECHERCHEp;
                        else if (QUESJECHERCHE != 0)
                            detV.PVS = QUESJECHERCHE;

                    detV.QT_Vte = -1;
                    detV.Statut = StatutVte.Promotion;
                    break;

                //cas suppression article
                case QueVeuxTu.TAction.Supprimer:
                    // Removing an article makes the line a -1 unit marked defective; its status
                    // and price are left as set before.
                    detV.QT_Vte = -1;
                    detV.Defectueux = true;
                    break;

                // Removal combined with a return uses the negative-return price order, with the
                // sale status and the defective flag.
                case QueVeuxTu.TAction.Supprimer | QueVeuxTu.TAction.Retour:
                    if (!detV.IsSoldeOrPromo)
                        if (QUESJECHERCHEp != 0)
                            detV.PVS = QUESJECHERCHEp;
                        else if (QUESJECHERCHE != 0)
                            detV.PVS = QUESJECHERCHE;

                    detV.QT_Vte = -1;
                    detV.Statut = StatutVte.Solde;
                    detV.Defectueux = true;
                    break;

                // Removal combined with a promotion return uses the same price order but keeps the
                // promotion status.
                case QueVeuxTu.TAction.Supprimer | QueVeuxTu.TAction.RetourPromo:
                    if (!detV.IsSoldeOrPromo)
                        if (QUESJECHERCHEp != 0)
                            detV.PVS = QUESJECHERCHEp;
                        else if (QUESJECHERCHE != 0)
                            detV.PVS = QUESJECHERCHE;

                    detV.QT_Vte = -1;
                    detV.Statut = StatutVte.Promotion;
                    detV.Defectueux = true;
                    break;

                //cas stoppé
                case QueVeuxTu.TAction.Stoppe:
                    // Stopped lines keep their quantity; only their negative and removal forms
                    // switch to -1.
                    detV.Statut = StatutVte.Stoppe;
                    break;

                case QueVeuxTu.TAction.Stoppe | QueVeuxTu.TAction.Negatif:
                    detV.QT_Vte = -1;
                    detV.Statut = StatutVte.Stoppe;
                    break;

                case QueVeuxTu.TAction.Stoppe | QueVeuxTu.TAction.Supprimer:
                    detV.QT_Vte = -1;
                    detV.Statut = StatutVte.Stoppe;
                    detV.Defectueux = true;
                    break;

                case QueVeuxTu.TAction.Retournement:
                    // Retournement only marks the line as sold in points; its price and status are
                    // unchanged.
                    detV.VenteEnPoint = true;
                    break;

                case QueVeuxTu.TAction.Retournement | QueVeuxTu.TAction.Negatif:
                    detV.QT_Vte = -1;
                    detV.VenteEnPoint = true;
                    break;

            }

            // The product label is set last, once the article data is in place. ValidePromo(false)
            // then re-evaluates promotions with this line included.
            detV._AffecteLibelleProduit(ContexteMetier);
            ValidePromo(false);
            return detV;
        }

        /// <summary>
        /// Foncton d'ajout de ligne dans la vente, un sous famille et une quantité
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="No_Sous_Famille"></param>
        /// <param name="Qte"></param>
        /// <returns></returns>
        public DetVte AddDetail(ContexteMetier ContexteMetier, long? No_Sous_Famille, int Qte = 1, decimal? Pv = null)
        {
            // Adds a line for a product subfamily with no article. Only the subfamily row is read,
            // and the code and return prices are cleared.
            TClassTable ligvte = _LigVte.GetTables("detvte").AddNewClassTable();

            long? noGrpTaxe = null;
            if (No_Sous_Famille != null)
            {
                ligvte.GetTable("vterfs").Read(ContexteMetier, new ChampWhere("vterfs", $"vterfs.no_sous_famille = {No_Sous_Famille}"));
                // The tax group comes from the subfamily row. When there is no subfamily, or its
                // group is empty, the same default-group logic as for article lines applies.
                noGrpTaxe = (long?)ligvte.GetTable("vterfs")["no_groupe_taxe"];
            }
            if (noGrpTaxe == null)
            {
                try
                {
                    noGrpTaxe = Convert.ToInt64(ContexteMetier.UserParams.LocalComportement.TaxeDefault);
                }
                catch
                {
                    noGrpTaxe = 16384L;
                }
            }



            DetVte detV = new DetVte(this, ligvte);
            detV.SetVendeur(GetVendeur());

            // Set Taxe
            ligvte["taxe1"] = _MetierJourneeVente.GetTaxe(noGrpTaxe.Value);
            ligvte["taxe1_1"] = _MetierJourneeVente.GetTaxe1(noGrpTaxe.Value);
            ligvte["taxe1_2"] = _MetierJourneeVente.GetTaxe1_2(noGrpTaxe.Value);
            ligvte["taxe2"] = _MetierJourneeVente.GetTaxe2(noGrpTaxe.Value);
            ligvte["code_tva"] = _MetierJourneeVente.GetCodeTva(noGrpTaxe.Value);


            detV.QT_Vte = Qte;
            if (Pv != null)
            {
                // A supplied price is stored as the keyed-in unit price rather than as the
                // catalogue price used by article lines.
                detV.PVUSaisie = Pv.Value;
            }
            detV.Statut = StatutVte.Normal;
            detV.Defectueux = false;
            ligvte["issoldeauto"] = false;
            ligvte["pvsauto"] = 0.0M;
            ligvte["code"] = null;
            ligvte["pvs_p"] = null;
            ligvte["pvs_a"] = null;


            detV.GroupeEdit = _GroupeEdit;

            detV._AffecteLibelleProduit(ContexteMetier);
            ValidePromo(false);

            // Here Filtrage runs after the label and the promotion check, whereas the article
            // overload filters before pricing.
            Filtrage(ContexteMetier, detV);


            return detV;
        }

        /// <summary>
        /// Foncton calcul le PVS PROMO => returnprochainsolde({0}, '{1}' :: date, {3}, {4}, {2}, true)
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="no_article"></param>
        /// <param name="Promo"></param>
        /// <param name="ReadFull"></param>
        /// <returns></returns>
        private decimal PVS_P(ContexteMetier ContexteMetier, long no_article, bool Promo, bool ReadFull = false)
        {
            // Returns 0 when the query yields no row. Format arguments are placed by index, so the
            // SQL receives the article, the date, then not-Promo, Promo and ReadFull in that
            // order. For example Promo true sends False, True, False.
            decimal result = 0;
            string requete = string.Format(@"SELECT returnprochainsolde({0}, '{1}' :: date, {3}, {4}, {2}, true)",
                no_article, StringSQL.FormatSQLDate(_MetierJourneeVente.GetEntVteDateVte()), ReadFull, !Promo, Promo);
            ContexteMetier.SQLReader(requete, (d) =>
            {
                result = d.DataReader.GetDecimal(0);
            });
            return result;
        }

        /// <summary>
        /// Foncton calcul le PVS ANCIEN PROMO => returnanciensolde({0}, '{1}' :: date, {3}, {4}, {2}, true)
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="no_article"></param>
        /// <param name="Promo"></param>
        /// <param name="ReadFull"></param>
        /// <returns></returns>
        private decimal PVS_A(ContexteMetier ContexteMetier, long no_article, bool Promo, bool ReadFull = false)
        {
            // Same argument layout as PVS_P, but calls returnanciensolde to get the earlier
            // markdown price used as the second choice for returns.
            decimal result = 0;
            string requete = string.Format(@"SELECT returnanciensolde({0}, '{1}' :: date, {3}, {4}, {2}, true)",
                no_article, StringSQL.FormatSQLDate(_MetierJourneeVente.GetEntVteDateVte()), ReadFull, !Promo, Promo);
            ContexteMetier.SQLReader(requete, (d) =>
            {
                result = d.DataReader.GetDecimal(0);
            });
            return result;
        }

        /// <summary>
        /// Foncton calcul le PVS => returnsolde({0}, '{1}' :: date, true, false, {2}, true, '')
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="no_article"></param>
        /// <param name="ReadFull"></param>
        /// <returns></returns>
        private decimal P_PVS(ContexteMetier ContexteMetier, long no_article, bool ReadFull=false)
        {
            // Asks returnsolde for the tarif markdown; the third and fourth flags are true and
            // false here and swapped in P_PVP. Returns 0 when there is no row.
            decimal result = 0;
            string requete = string.Format(@"SELECT returnsolde({0}, '{1}' :: date, true, false, {2}, true, '')",
                no_article, StringSQL.FormatSQLDate(_MetierJourneeVente.GetEntVteDateVte()), ReadFull);
            ContexteMetier.SQLReader(requete, (d) =>
            {
                result = d.DataReader.GetDecimal(0);
            });
            return result;
        }

        /// <summary>
        /// Foncton calcul le PVS => returnsolde({0}, '{1}' :: date, false, true, {2}, true, '')
        /// </summary>
        /// <param name="ContexteMetier"></param>
        /// <param name="no_article"></param>
        /// <param name="ReadFull"></param>
        /// <returns></returns>
        private decimal P_PVP(ContexteMetier ContexteMetier, long no_article, bool ReadFull=false)
        {
            // Asks returnsolde for the promotion markdown at the sale date; a result of 0 means no
            // promotion applies.
            decimal result = 0;
            string requete = string.Format(@"SELECT returnsolde({0}, '{1}' :: date, false, true, {2}, true, '')",
                no_article, StringSQL.FormatSQLDate(_MetierJourneeVente.GetEntVteDateVte()), ReadFull);
            ContexteMetier.SQLReader(requete, (d) =>
            {
                result = d.DataReader.GetDecimal(0);
            });
            return result;
        }



        /// <summary>
        /// Foncton retourne le cumul de toutes les lignes articles non supprimés
        /// </summary>
        /// <returns></returns>
        public decimal GetTotalDetail()
        {
            // Sums the line totals of the kept rows. Because it goes through GetDetVtes, it also
            // deletes rows outside the validation quarantine and rebuilds _DicVte.
            decimal Total = 0;
            foreach (var i in GetDetVtes())
            {

                Total += i.PVT;
            }
            return Total;
        }

        /// <summary>
        /// Foncton retourne le nombre de toutes les lignes articles non supprimés
        /// </summary>
        /// <returns></returns>
        public int GetTotalArticle()
        {
            // Negative lines reduce the count, so three units sold plus one return line of -1 give
            // 2.
            int Total = 0;
            foreach (var i in GetDetVtes())
            {
                Total += i.QT_Vte;
            }
            return Total;
        }

        private void ResetCadeaux()
        {
            // Iterates a list built by GetDetVtes rather than the table itself, so removing gift
            // lines does not disturb the loop.
            foreach (var detVente in GetDetVtes())
            {
                if (detVente.InfoCadeaux != null)
                {
                    detVente.Remove();
                }
            }

            // After the gift lines, the gift on the AutreRegle payment is cleared too, so no
            // reward from either source remains on the sale.
            ModReg reg = RechercherReg(ComportementReglement.AutreRegle, null);
            if (reg != null)
            {
                reg.InfoCadeaux = null;
            }
        }
    }
}
