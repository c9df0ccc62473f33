/*
 * Wraps one payment line of a sale, a row of the sale's "modreg" table, and exposes its amount,
 * currency, discount and card data as properties that read and write that row by column name. The
 * amount Rg is the hub of the class. Reading Rg first runs the EvRg handlers stored in the row.
 * Setting Rg applies cheque rounding in Canadian stores, refreshes the tax-exclusive discount
 * amount and asks the owning MetierDebit to recompute loyalty. SetDevise and SetMonMag convert
 * between the line's currency and the store currency, then write ValeurDevise, Rg and Taux. Remove
 * detaches the row and then reruns the sale's discount, loyalty and balance checks.
 */
using ralrifen_GestionStock.Metier.Vente;
using ralrifen_GestionStock.Metier.StockMagasin;
using RepCommon;
using RepMetier;
using System.Collections.Generic;
using RepGestionBase;
using RepGestionSQL;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TemplateObjet.API;
using Filters;
using ralrifen_Clients;
using TemplateObjet.ParamsControl;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;



namespace evroBex
{
    public partial class MetierDebit : CMetier
    {
        public partial class ModReg : MetierData
        {
            /// <summary>
            /// Backing row of this payment line. Every property below reads or writes one of its
            /// named columns, and its joined rev_reglement table supplies the payment type's flag,
            /// labels and currency.
            /// </summary>
            readonly internal TClassTable _ModReg;
            /// <summary>
            /// Owning sale, consulted for the store country, display precision, sale totals and the
            /// loyalty and balance recalculations.
            /// </summary>
            readonly MetierDebit _MetierDebit;

            /// <summary>
            /// Sale detail rows attached to this line, held in the row. When the list is non-null,
            /// Remove recomputes article discounts after the line is gone.
            /// </summary>
            internal List<DetVte> DetVtes
            {
                get { return (List<DetVte>)_ModReg["detvtes"]; }
                set { _ModReg["detvtes"] = value; }
            }

            private event EventHandler evrg;
            /// <summary>
            /// Handlers are stored in the row under evrg as well as in this field. The Rg getter
            /// reloads the field from the row before raising, so a wrapper over the same row sees
            /// subscriptions made through another wrapper.
            /// </summary>
            public event EventHandler EvRg
            {
                add
                {
                    evrg = (EventHandler)_ModReg["evrg"];
                    evrg += value;
                    _ModReg["evrg"] = evrg;
                }
                remove
                {
                    evrg = (EventHandler)_ModReg["evrg"];
                    evrg -= value;
                    _ModReg["evrg"] = evrg;
                }
            }


            /// <summary>
            /// Both arguments are kept as given, and the row is also handed to MetierData.
            /// </summary>
            internal ModReg(MetierDebit MetierDebit, TClassTable ModReg) : base(ModReg)
            {
                _ModReg = ModReg;
                _MetierDebit = MetierDebit;
            }

            public MetierDebit MetierDebit
            {
                get { return _MetierDebit; }
            }


            #region data
            public long? No_ModReg
            {
                get { return (long?)_ModReg["no_modreg"]; }
            }

            public long No_Reglement
            {
                get { return (long)_ModReg["no_reglement"]; }
            }

            public long? No_CP_Carte
            {
                get { return (long?)_ModReg["no_cp_carte"]; }
            }

            public long? No_Monnaies
            {
                // Read from the joined rev_reglement table. For lines with bit 0x20 this value is
                // the key into DicParite used for conversion.
                get { return (long?)_ModReg.GetTable("rev_reglement")["no_monnaies"]; }
            }

            public ComportementReglement ComportementReglement
            {
                get { return (ComportementReglement)_ModReg.GetTable("rev_reglement")["flag"]; }
            }

            /// <summary>
            /// Keeps only the payment type bits of the flag, selected with
            /// ComportementReglement.Mask, for comparison with the Type_ values.
            /// </summary>
            public ComportementReglement TypeReglement
            {
                get { return ComportementReglement & ComportementReglement.Mask; }
            }

            /// <summary>
            /// Manual and automatic discounts both carry bit 0x1000. Bit 0x800 tells them apart: it
            /// is set for automatic discounts and clear for manual ones.
            /// </summary>
            public bool IsRemiseManuel
            {
                get { return ((int)ComportementReglement & 0x1000) == 0x1000 && !(((int)ComportementReglement & 0x800) == 0x800); }
            }

            public bool IsRemiseAuto
            {
                get { return ((int)ComportementReglement & 0x1000) == 0x1000 && ((int)ComportementReglement & 0x800) == 0x800; }
            }

            public bool IsRemise
            {
                get { return ((int)ComportementReglement & 0x1000) == 0x1000; }
            }

            public object TagDetaxe
            {
                get { return _ModReg["tagdetaxe"]; }
                set { _ModReg["tagdetaxe"] = value; }
            }

            public MetierCarteClient.InfoCadeaux InfoCadeaux
            {
                get { return (MetierCarteClient.InfoCadeaux)_ModReg["infocadeaux"]; }
                internal set
                {
                    _ModReg["infocadeaux"] = value;
                    // Reading Rg raises the EvRg handlers and recomputes the tax-exclusive amount
                    // if they changed rg, so the new gift data takes effect at once. The value
                    // read is not used.
                    decimal rg = Rg;
                }
            }

            public bool IsVerrouTPE
            {
                // An unset flag counts as unlocked. ActiveVerrouTPE is the only code here that
                // sets it.
                get { return _ModReg["verroutpe"] != null && (bool)_ModReg["verroutpe"]; }
            }

            public bool IsBonRetour
            {
                get { return GetMetierRetourBon() != null; }
            }

            public bool IsCreationCPCarte
            {
                get
                {
                    // A line with no card attached counts as a card still to be created.
                    if (MetierCPCarte == null) { return true; }
                    return !MetierCPCarte.GetCPCarteNoCPCarte().HasValue;
                }
            }

            public MetierCPCarte MetierCPCarte
            {
                get
                {
                    // Built on first read from the cp_carte table and cached in the row. A missing
                    // table, or one still in creation state, leaves the card null.
                    if (_ModReg["metiercpcarte"] == null)
                    {
                        TClassTable CPCarte = _ModReg.GetTable("cp_carte");
                        if (CPCarte != null && !CPCarte.IsCreation) { _ModReg["metiercpcarte"] = MetierCPCarte.CreateCPCarte(CPCarte); }
                    }
                    return (MetierCPCarte)_ModReg["metiercpcarte"];
                }
                internal set
                {
                    // A card without a number is linked with TypeRW.Creation, and one that
                    // already has a number with TypeRW.Update. The object is also cached for the
                    // getter.
                    bool IsInsertion = !value.GetCPCarteNoCPCarte().HasValue;
                    _ModReg.GetTable("cp_carte").LienTClassTable(value, 0, IsInsertion ? TypeRW.Creation : TypeRW.Update);
                    _ModReg["metiercpcarte"] = value;
                }
            }
            #endregion

            public bool IsReg(ComportementReglement CReglement)
            {
                // Tests for an exact match on the masked type, not a single bit. A flag carrying
                // extra type bits therefore does not match one Type_ value.
                return ((int)ComportementReglement & (int)ComportementReglement.Mask) == (int)CReglement;
            }

            public decimal Rg
            {
                get
                {
                    // Kept so that a change made by the handlers can be detected after they run.
                    decimal OldRg = (decimal)_ModReg["rg"];
                    evrg = (EventHandler)_ModReg["evrg"];
                    if (evrg != null)
                    {

                        lock (this)
                        {
                            // The locking column stops reentry: a handler that reads Rg again
                            // finds it set to 1 and skips the event. The finally block resets it
                            // even if a handler throws.
                            if (_ModReg["locking"] == null || ((int)_ModReg["locking"]) == 0)
                            {
                                _ModReg["locking"] = 1;
                                try
                                {
                                    evrg?.Invoke(this, EventArgs.Empty);
                                }
                                finally
                                {
                                    _ModReg["locking"] = 0;
                                }
                            }

                        }

                    }
                    // Handlers may write rg directly, and the tax-exclusive amount is refreshed
                    // only when they did.
                    if ((decimal)_ModReg["rg"] != OldRg)
                    {
                        CalCuleRemiseHT();
                    }
                    return (decimal)_ModReg["rg"];
                }
                set
                {
                    decimal? Nouvelle_Rg = (decimal?)_ModReg["rg"];
                    decimal Set_Rg = value;
                    // Setting the value already stored does nothing, so no rounding, recalculation
                    // or loyalty update runs.
                    if (Nouvelle_Rg != Set_Rg)
                    {

                        decimal paramRg = value;
                        // Canadian cheques are rounded to five cents using the cent digit. Digits
                        // 0-2 round down, 3-7 go to the half tenth and 8-9 go up to the next
                        // tenth, away from zero for negatives. For example, 12.34 has digit 4 and
                        // truncates to 12.3, giving 12.35; 12.38 gives 12.4; -12.34 gives -12.35.
                        if (_MetierDebit._MetierJourneeVente._MetierMagasin.IsCanada() && TypeReglement == ComportementReglement.Type_CHEQUE)
                        {
                            decimal resteArrondie = Math.Abs((paramRg * 100) % 10);
                            paramRg = Math.Truncate(paramRg * 10) / 10;
                            if ((resteArrondie >= 3) && (resteArrondie <= 7))
                            {
                                paramRg = paramRg + ((5m / 100) * Math.Sign(value)); // sign of the amount: 0.04 truncates to 0
                            }
                            else if (resteArrondie >= 8)
                            {
                                paramRg = paramRg + ((1m / 10) * Math.Sign(value));
                            }
                        }
                        // The rounded value is stored first, so the tax-exclusive amount and the
                        // sale's loyalty are recomputed from it.
                        _ModReg["rg"] = paramRg;
                        CalCuleRemiseHT();

                        _MetierDebit.AddFidelite();

                    }
                }
            }

            /// <summary>
            /// For discount lines in Canadian stores, derives rght from the tax-inclusive rg by
            /// removing the default tax. With rg 115, a factor of 1.15 and 2 decimals, the tax is
            /// 15 and rght is 100. Other lines and stores leave rght untouched.
            /// </summary>
            private void CalCuleRemiseHT()
            {
                if (_MetierDebit._MetierJourneeVente._MetierMagasin.IsCanada())
                {
                    if (IsRemise)
                    {
                        decimal Taux = TaxeDefaut();
                        decimal RgTax = Math.Round(((decimal)_ModReg["rg"] * (Taux - 1)) / (Taux), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        _ModReg["rght"] = (decimal)_ModReg["rg"] - RgTax;
                    }
                }
            }

            /// <summary>
            /// Tax-exclusive amount, kept only for Canadian stores.
            /// </summary>
            public decimal? RgHT
            {
                get { return (decimal?)_ModReg["rght"]; }
                set
                {
                    // Outside Canada the tax-exclusive amount is not kept, and any value set
                    // clears it to null.
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.IsCanada())
                    {
                        decimal? Nouvelle_Rg = (decimal?)_ModReg["rght"];
                        decimal? Set_Rg = value;
                        if (Nouvelle_Rg != Set_Rg)
                        {
                            // Reverse of CalCuleRemiseHT: rght 100 with a factor of 1.15 gives a
                            // tax of 15 and rg 115. rg is written straight to the row, which
                            // bypasses cheque rounding, loyalty and the EvRg handlers.
                            decimal Taux = TaxeDefaut();
                            _ModReg["rght"] = value;
                            decimal RgTax = Math.Round(((decimal)_ModReg["rght"] * (Taux - 1)), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                            _ModReg["rg"] = (decimal)_ModReg["rght"] + RgTax;
                        }
                    }
                    else { _ModReg["rght"] = null; }
                }
            }

            private decimal TaxeDefaut()
            {
                long NoTax = 0;
                // Any failure converting the configured default tax code falls back to 16384.
                // Callers use the returned value as a tax-inclusive factor, with Taux - 1 as the
                // rate.
                try { NoTax = Convert.ToInt64(_MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement.TaxeDefault); } catch { NoTax = 16384; }
                return _MetierDebit._MetierJourneeVente.GetTaxe(NoTax);
            }

            /// <summary>
            /// Amount as typed by the user: the tax-exclusive amount on Canadian discount lines,
            /// otherwise Rg. The setter routes the same way, so entering 100 on such a line stores
            /// rg 115 at a 1.15 factor.
            /// </summary>
            public decimal RgSaisie
            {

                get
                {
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.IsCanada() && (IsRemise))
                    {
                        // Computes rght on demand when it was never set.
                        if (!RgHT.HasValue)
                            CalCuleRemiseHT();

                        return (decimal)RgHT;
                    }
                    else
                        return Rg;

                }
                set
                {
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.IsCanada() && IsRemise)
                    {

                        RgHT = value;

                    }
                    else
                        Rg = value;
                }
            }

            public DateTime? Date_Dif
            {
                get { return (DateTime?)_ModReg["date_dif"]; }
                set { _ModReg["date_dif"] = value; }
            }

            /// <summary>
            /// Amount in the line's own currency, written by SetDevise and SetMonMag.
            /// </summary>
            public decimal? ValeurDevise
            {
                get { return (decimal?)_ModReg["valeurdevise"]; }
                internal set { _ModReg["valeurdevise"] = value; }
            }

            public string TransacId
            {
                get
                {
                    return (string)_ModReg["transacid"];

                }
                set
                {
                    _ModReg["transacid"] = value;
                }
            }


            /// <summary>
            /// Store-currency value of one unit of the line's currency, set by SetDevise.
            /// </summary>
            public decimal? Taux
            {
                get { return (decimal?)_ModReg["taux"]; }
                internal set { _ModReg["taux"] = value; }
            }

            public string Type_Reg
            {
                get { return ((string)_ModReg.GetTable("rev_reglement")["type_reg"]).ToUpper(); }
            }

            private string _LibelleCourtReg
            {
                get
                {
                    string LibelleCourtReg = (string)_ModReg.GetTable("rev_reglement")["libellecourt"];

                    // The styled label is used as a format string, with the store's second
                    // currency name as its argument.
                    return string.Format(FormatString.Style(LibelleCourtReg), _MetierDebit._MetierJourneeVente.GetSecondeNomMonnaire());
                }
            }
            private string _LibelleLongReg
            {
                get
                {

                    string LibelleLongReg = (string)_ModReg.GetTable("rev_reglement")["libelle"];

                    return string.Format(FormatString.Style(LibelleLongReg), _MetierDebit._MetierJourneeVente.GetSecondeNomMonnaire());
                }
            }

            public string LibelleDevise
            {
                get
                {
                    // Falls back to the second currency name when the payment type defines no
                    // currency label.
                    return string.Format(((string)_ModReg.GetTable("rev_reglement")["libelledevise"]) == null ? _MetierDebit._MetierJourneeVente.GetSecondeNomMonnaire() : ((string)_ModReg.GetTable("rev_reglement")["libelledevise"]));
                }
            }
            public string LibelleCourtReg
            {
                // Prefixed with the upper-cased type code and a dash.
                get { return Type_Reg + "-" + _LibelleCourtReg; }
            }
            public string LibelleLongReg
            {
                get { return Type_Reg + "-" + _LibelleLongReg; }
            }

            /// <summary>
            /// Returns the detail shown for the line, paired with its flag. Checks run in order and
            /// the first match wins: currency value for bits 0x120, deferred date for 0x40, sale
            /// label for sponsorship, voucher code, card code, then percentage for manual
            /// discounts. Anything else gets an empty string.
            /// </summary>
            public object[] DataReg
            {
                get
                {
                    if ((((int)ComportementReglement & 0x120) != 0))
                    {
                        return new object[] { ValeurDevise, ComportementReglement };
                    }
                    if ((((int)ComportementReglement & 0x40) != 0))
                    {
                        return new object[] { Date_Dif, ComportementReglement };
                    }
                    if (IsReg(ComportementReglement.Type_PARRAINAGE))
                    {
                        return new object[] { _MetierDebit.GetLigVteLibelle(), ComportementReglement };
                    }
                    if (IsReg(ComportementReglement.Type_AVOIR_MINECO) ||
                        IsReg(ComportementReglement.Type_AVOIR_MINECO_COMPENSABE) || IsReg(ComportementReglement.Type_AVOIR_MINECO_SUFF) ||
                        IsReg(ComportementReglement.Type_BONREDUCTION) || IsReg(ComportementReglement.Type_AVOIR_MINECO_NONUTILISABLE))
                    {

                        // A return voucher takes precedence over an issued one. A missing voucher
                        // yields an empty code.
                        if (IsBonRetour)
                        {
                            MetierBon MtBonRetour = GetMetierRetourBon();
                            if (MtBonRetour != null) { return new object[] { MtBonRetour.GetBonCode(), ComportementReglement }; }
                            else { return new object[] { "", ComportementReglement }; }
                        }
                        MetierBon MtBonRetourMi = GetMetierEmissionBon();

                        if (MtBonRetourMi != null) { return new object[] { MtBonRetourMi.GetBonCode(), ComportementReglement }; }
                        else { return new object[] { "", ComportementReglement }; }
                    }


                    if (IsReg(ComportementReglement.Type_CP_CARTE_VIRTUELLE) || IsReg(ComportementReglement.Type_CP_CARTE))
                    {
                        if (!IsCreationCPCarte) { return new object[] { MetierCPCarte.GetCodeCode(), ComportementReglement }; }
                        else { return new object[] { "", ComportementReglement }; }
                    }
                    // Same test as IsRemiseManuel.
                    if (((int)ComportementReglement & 0x1000) == 0x1000 && ((int)ComportementReglement & 0x800) != 0x800)
                    {
                        return new object[] { GetP100Remise(), ComportementReglement };
                    }
                    return new object[] { "", ComportementReglement };
                }
            }

            public bool TagValide
            {
                get
                {
                    if (Desactivation)
                        return false;

                    // Reading Rg first runs any EvRg handlers, which may update the stored flag
                    // before it is read. A deactivated line is always invalid.
                    decimal tmp = Rg;

                    return _TagValide;

                }
                internal set
                {
                    _ModReg["tagvalide"] = value;
                }
            }

            internal bool _TagValide
            {
                get
                {
                    if (Desactivation)
                        return false;

                    // An unset flag counts as valid.
                    return _ModReg["tagvalide"] == null || (bool)_ModReg["tagvalide"];
                }
            }
            #region fonction
            public bool Desactivation
            {
                get { return _ModReg["desactivation"] != null && (bool)_ModReg["desactivation"]; }
                internal set { _ModReg["desactivation"] = value; }
            }

            public void ActiveVerrouTPE()
            {
                _ModReg["verroutpe"] = true;
            }

            /// <summary>
            /// Loyalty lines are only deactivated and automatic discounts are kept, so neither
            /// leaves the sale here. Other lines drop their linked detail row and their own row,
            /// and then the sale recomputes.
            /// </summary>
            public void Remove()
            {
                if (TypeReglement == ComportementReglement.Type_FIDELITE)
                {
                    Desactivation = true;
                    return;
                }
                else if (IsRemiseAuto)
                {
                    return;
                }

                if (_ModReg["detvte"] != null)
                    _MetierDebit._LigVte.GetTables("detvte").Remove(((DetVte)_ModReg["detvte"])._DetVte);


                _MetierDebit._LigVte.GetTables("modreg").Remove(_ModReg);

                // Checked after this row is gone: when two or fewer payment rows remain,
                // ValidePromo(false) is called.
                if (((TClassTable)_MetierDebit._LigVte.GetTables("modreg")).Count <= 2)
                {
                    _MetierDebit.ValidePromo(false);
                }

                // These recalculations run after the removal, so the totals no longer include this
                // line.
                if (DetVtes != null)
                    _MetierDebit.Calcule_Remise_Article();
                _MetierDebit.AddFidelite();
                _MetierDebit.IsEquilibrer();
            }

            private decimal GetTotalRestant()
            {
                // Article discounts are recomputed first so the detail total is current before
                // GetTotalReg for this line is subtracted.
                _MetierDebit.Calcule_Remise_Article();

                return _MetierDebit.GetTotalDetail() - _MetierDebit.GetTotalReg(this);
            }

            /// <summary>
            /// A given amount is returned unchanged. Null means the remaining balance, made
            /// tax-exclusive on Canadian discount lines: a remaining 115 with a 1.15 factor gives
            /// 100.
            /// </summary>
            private decimal GetMontant(decimal? Montant)
            {
                if (Montant == null)
                {
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.IsCanada() && IsRemise)
                    {
                        decimal Taux = TaxeDefaut();
                        decimal Mtn = GetTotalRestant();
                        decimal RgTax = Math.Round((Mtn * (Taux - 1)) / (Taux), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        return Mtn - RgTax;
                    }
                    else
                    {
                        return GetTotalRestant();
                    }
                }
                else
                    return (decimal)Montant;
            }

            // transformer le montant suivant la devise en monnaie du magasin
            private decimal DeviseVerMonMag(decimal Montant)
            {
                // Bit 0x100 converts through the store's secondary currency. When the store has
                // none, the amount is returned unchanged.
                if (((int)ComportementReglement & 0x100) != 0)
                {
                    if (_MetierDebit._MetierJourneeVente.MonnaiesSDMagasin != null)
                    {
                        return _MetierDebit._MetierJourneeVente.MonnaiesMagasin.ToConvert(Montant,
                          _MetierDebit._MetierJourneeVente.MonnaiesSDMagasin,
                          _MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);
                    }
                    return Montant;
                }
                else if (((int)ComportementReglement & 0x20) == 0x20)
                {
                    // Bit 0x20 converts through the parity of this line's currency. No_Monnaies
                    // must be set and present in DicParite, or the cast or the lookup throws.
                    return _MetierDebit._MetierJourneeVente.MonnaiesMagasin.ToConvert(
                        GetMontant(Montant),
                        _MetierDebit._MetierJourneeVente.DicParite[(long)No_Monnaies],
                        _MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);
                }
                return Montant;
            }

            // transformer le montant en monnaie du magasin suivant la devise
            private decimal MonMagVerDevise(decimal Montant)
            {
                if (((int)ComportementReglement & 0x100) != 0)
                {
                    if (_MetierDebit._MetierJourneeVente.MonnaiesSDMagasin != null)
                    {
                        return _MetierDebit._MetierJourneeVente.MonnaiesSDMagasin.ToConvert(Montant,
                          _MetierDebit._MetierJourneeVente.MonnaiesMagasin,
                          _MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);
                    }
                    return Montant;
                }
                else if (((int)ComportementReglement & 0x20) == 0x20)
                {
                    return _MetierDebit._MetierJourneeVente.DicParite[(long)No_Monnaies].ToConvert(
                        GetMontant(Montant),
                        _MetierDebit._MetierJourneeVente.MonnaiesMagasin,
                        _MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);
                }
                return Montant;
            }


            /// <summary>
            /// Takes an amount in the line's currency, with null counting as 0. It sets
            /// ValeurDevise to that amount, Rg to its store-currency value and Taux to the
            /// converted value of one unit. A CustomRg, when given, overrides both Rg and Taux
            /// afterwards.
            /// </summary>
            public void SetDevise(decimal? Montant = null, decimal? CustomRg = null)
            {
                if (Montant == null)
                    Montant = 0m;

                if ((((int)ComportementReglement & 0x100) != 0))
                {
                    ValeurDevise = Montant;
                    Rg = DeviseVerMonMag((decimal)Montant);
                    Taux = DeviseVerMonMag(1);
                }
                else if ((((int)ComportementReglement & 0x20) == 0x20))
                {
                    // Captured before Rg is set below, so it does not depend on the amount about
                    // to be written.
                    decimal mtnR = GetTotalRestant();
                    ValeurDevise = Montant;
                    Rg = DeviseVerMonMag((decimal)Montant);
                    Taux = DeviseVerMonMag(1);

                    TemplateObjet.ParamsControl.LocalComportement LocalComportement = _MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement;
                    // With DeviseSup, ValeurDevise is adjusted by _MontantSup and the comparison
                    // uses the sale's _DeviceSup of the converted amount. In both branches, when
                    // the entered amount equals the converted one at display precision, the line
                    // takes the remaining balance mtnR instead.
                    if (LocalComportement.OptionVente.DeviseSup)
                    {
                        ValeurDevise = _MontantSup(ValeurDevise);

                        if (Math.Round((decimal)Montant, Parametre.CurrentUser.Params.LocalComportement.TailleDecimal) !=
                        Math.Round(_MetierDebit._DeviceSup(DeviseVerMonMag((decimal)Montant)), LocalComportement.TailleDecimal))

                        {
                            Rg = DeviseVerMonMag((decimal)Montant);
                        }
                        else
                            Rg = mtnR;
                    }
                    else
                    {
                        if (Math.Round((decimal)Montant, LocalComportement.TailleDecimal) != DeviseVerMonMag((decimal)Montant))
                        {
                            Rg = DeviseVerMonMag((decimal)Montant);
                        }
                        else
                            Rg = mtnR;
                    }
                }

                if (CustomRg != null)
                {
                    Rg = (decimal)CustomRg;
                    // Taux becomes the store amount per currency unit: CustomRg 30 for Montant 20
                    // gives 1.5. A zero Montant gives 0 rather than dividing by zero.
                    Taux = Montant.Value != 0 ? (decimal)CustomRg / Montant.Value : 0m;
                }

            }


            /// <summary>
            /// Inverse of SetDevise: the store-currency amount goes to Rg and its converted value
            /// to ValeurDevise, while Taux is left as it was. Null counts as 0.
            /// </summary>
            private void SetMonMag(decimal? Montant = null)
            {
                if (Montant == null)
                    Montant = 0m;

                if ((((int)ComportementReglement & 0x100) != 0))
                {
                    ValeurDevise = MonMagVerDevise((decimal)Montant);
                    Rg = (decimal)Montant;
                }
                else if ((((int)ComportementReglement & 0x20) == 0x20))
                {
                    ValeurDevise = MonMagVerDevise((decimal)Montant);
                    Rg = (decimal)Montant;

                    if (_MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement.OptionVente.DeviseSup)
                    {
                        ValeurDevise = _MontantSup(ValeurDevise);
                    }

                }
            }
        }
            #endregion
        }
    }
