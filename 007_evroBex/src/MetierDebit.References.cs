/*
 * Declares the reference-table descriptors that MetierDebit uses to load linked rows, along with
 * helper types for sales. Each Ref_ class names a table, with an optional alias, and sets its
 * read/write mode. Each also hooks EvConstruction so that, when its table is built, child
 * TClassTables are attached under it. This gives chains such as reglement → rev_reglement →
 * monnaies and critmod → modele → sous_famille, marque, categorie1–4, plus niveau1–4. The
 * loyalty-card class then uses the sale's detail lines to compute a minimum point threshold, the
 * eligible card total, and a unit-by-unit walk of a line against a quantity tier.
 */
namespace evroBex
{

    using ralrifen_Clients;
    using ralrifen_Systeme;

    using RepCommon;




    using RepMetier;

    using RepGestionBase;


    using RepGestionSQL;

    using TemplateObjet;


    using System;


    #region Metier Debit

    public partial class MetierDebit : CMetier
    {
        /// <summary>
        /// Link table opened in Write mode; its construction handler adds no child tables, so it
        /// loads alone.
        /// </summary>
        private class Ref_LienModregDetvte : TRefTable
        {
            public Ref_LienModregDetvte()
                : base("lienmodregdetvte")
            {
                TypeRW = TypeRW.Write;
                this.EvConstruction += (sender, e) =>
                //
                // Description:
                //     Pour construire le metier
                {
                };
            }
        }

        /// <summary>
        /// The caller chooses the mode of the reglement row itself, but the rev_reglement child it
        /// builds is always in Write mode.
        /// </summary>
        internal class Ref_Reglement : TRefTable
        {
            public Ref_Reglement(TypeRW TypeRW)
                : base("reglement")
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {
                    // Each reglement table gets its rev_reglement child as soon as it is
                    // constructed, so the nested monnaies table exists too.
                    new TClassTable(e.Parent, new Ref_Rev_Reglement());
                };
            }
        }

        private class Ref_Article : TRefTable
        {
            public Ref_Article(TypeRW TypeRW)
                : base("article")
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {
                    // Size labels hang under the article in Write mode, whatever mode the article
                    // was opened with.
                    new TClassTable(e.Parent, new Ref_LibTaille(TypeRW.Write));
                };
            }
        }

        private class Ref_CritMod : TRefTable
        {
            public Ref_CritMod(TypeRW TypeRW)
                : base("critmod")
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {
                    // Attaches the model and four level tables, named niveau1 to niveau4 by
                    // Ref_Niveau, under each critmod row.
                    new TClassTable(e.Parent, new Ref_Modele(TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Niveau(1, TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Niveau(2, TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Niveau(3, TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Niveau(4, TypeRW.Write));
                };
            }
        }



        private class Ref_Sous_Famille : TRefTable
        {
            public Ref_Sous_Famille(string Alias, TypeRW TypeRW)
                : base("sous_famille", Alias)
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {

                };
            }
        }
        private class Ref_Monnaies : TRefTable
        {
            public Ref_Monnaies(string Alias, TypeRW TypeRW)
                : base("monnaies", Alias)
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {

                };
            }
        }

        private class Ref_LibTaille : TRefTable
        {
            public Ref_LibTaille(TypeRW TypeRW)
                : base("libtaille")
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {

                };
            }
        }

        private class Ref_Modele : TRefTable
        {
            public Ref_Modele(TypeRW TypeRW)
                : base("modele")
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {
                    // The aliases modrfs and modmarque keep these joins distinct from other
                    // sous_famille or marque tables opened elsewhere with another alias.
                    new TClassTable(e.Parent, new Ref_Sous_Famille("modrfs", TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Marque("modmarque", TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Categorie(1, TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Categorie(2, TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Categorie(3, TypeRW.Write));
                    new TClassTable(e.Parent, new Ref_Categorie(4, TypeRW.Write));
                };
            }
        }

        private class Ref_Marque : TRefTable
        {
            public Ref_Marque(string alias, TypeRW TypeRW)
                : base("marque", alias)
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {

                };
            }
        }

        private class Ref_Niveau : TRefTable
        {
            private byte Niveau;
            /// <summary>
            /// The table name is built from the byte, so level 3 gives "niveau3".
            /// </summary>
            public Ref_Niveau(byte Niveau, TypeRW TypeRW)
                : base("niveau" + Niveau)
            {
                this.Niveau = Niveau;
                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {
                };
            }
        }

        private class Ref_Categorie : TRefTable
        {
            private byte Niveau;
            /// <summary>
            /// Same naming rule as Ref_Niveau: level 2 gives the table "categorie2".
            /// </summary>
            public Ref_Categorie(byte Niveau, TypeRW TypeRW)
                : base("categorie" + Niveau)
            {

                this.Niveau = Niveau;
                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {
                };
            }
        }

        internal class Ref_Rev_Entite : TRefTable
        {
            public Ref_Rev_Entite(TypeRW TypeRW)
                : base("rev_entite")
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {
                };
            }
        }

        private class Ref_Rev_User : TRefTable
        {
            public Ref_Rev_User(TypeRW TypeRW, string alias)
                : base("rev_user", alias)
            {

                this.TypeRW = TypeRW;
                this.EvConstruction += (sender, e) =>
                {
                };
            }
        }

        private class Ref_Rev_Reglement : TRefTable
        {
            public Ref_Rev_Reglement()
                : base("rev_reglement")
            {

                this.TypeRW = TypeRW.Write;

                this.EvConstruction += (sender, e) =>
                {
                    new TClassTable(e.Parent, new Ref_Monnaies("regmonnaies", TypeRW.Write));
                    // After monnaies is attached, the no_reglement column of this rev_reglement
                    // table is forced to Read.
                    e.Parent.Comportement.Force(TypeRW.Read, "no_reglement");
                };
            }
        }

        /// <summary>
        /// Class interne pour le rajout du champ bonus qui peut éxisté uniquement en base local
        /// </summary>
        internal class MetierCarteClientInterne : MetierCarteClient
        {
            /// <summary>
            /// The base constructor runs first, so it sees cptbonus as stored; the default below
            /// only applies afterwards.
            /// </summary>
            public MetierCarteClientInterne(ContexteMetier ContexteMetier, TClassTable CarteClient)
                : base(ContexteMetier, CarteClient)
            {
                // A null bonus counter is replaced by 0, so later reads of cptbonus get a number
                // even where the column is absent.
                if (CarteClient["cptbonus"] == null)
                    CarteClient["cptbonus"] = 0;
            }


        }

        /// <summary>
        /// Wrapper serialised through ToXml into the infovte column by ModReg.CalculInfoVte; it
        /// carries only the gift information.
        /// </summary>
        public class InfoVte : SerializableXml<InfoVte>
        {
            public MetierCarteClient.InfoCadeaux InfoCadeaux;
        }


        #region Vente
        /// <summary>
        /// Métier de TVAVte
        /// </summary>
        public class TVAVte : MetierData
        {
            /// <summary>
            /// The MetierDebit argument is not kept; every property below reads straight from the
            /// wrapped row.
            /// </summary>
            internal TVAVte(MetierDebit MetierDebit, TClassTable TVAVte)
                : base(TVAVte)
            {
            }

            public int Code_Ligne
            {
                // Each getter unboxes its column directly, so a null value makes the cast throw
                // rather than return a default.
                get { return (int)ParentClassTable["code_ligne"]; }
            }
            public int CodeTVA
            {
                get { return (int)ParentClassTable["code_tva"]; }
            }
            public decimal Taxe
            {
                get { return (decimal)ParentClassTable["taxe1"]; }
            }
            public decimal PvtHT
            {
                get { return (decimal)ParentClassTable["pvtht"]; }
            }
            public decimal PvtTTC
            {
                get { return (decimal)ParentClassTable["pvtttc"]; }
            }
            public decimal TVA
            {
                get { return (decimal)ParentClassTable["tva"]; }
            }
            public decimal RemiseTTC
            {
                get { return (decimal)ParentClassTable["remisettc"]; }
            }
            public decimal RemiseHT
            {
                get { return (decimal)ParentClassTable["remiseht"]; }
            }
            public decimal RemiseArtTTC
            {
                get { return (decimal)ParentClassTable["remiseartttc"]; }
            }
            public decimal RemiseArtHT
            {
                get { return (decimal)ParentClassTable["remiseartht"]; }
            }
            public decimal EcotaxeHT
            {
                get { return (decimal)ParentClassTable["ecotaxeht"]; }
            }
        }
        #endregion



        #region IFid
        /// <summary>
        /// Methode standard d'éxecution des carte de la fid
        /// </summary>
        internal partial class StandardIFid : IFid
        {
            public int MinPoint { get { return _MinPoint; } }

            #region Methode public
            /// <summary>
            /// Lowest threshold the card type can trigger on, truncated to an integer; int.MaxValue
            /// means no threshold is defined.
            /// </summary>
            internal void CalCulMinPoint(MetierDebit MetierDebit)
            {
                // Starts at decimal.MaxValue so any configured threshold replaces it; the second
                // element of each option entry is the threshold compared.
                var Qte = decimal.MaxValue;

                _MinPoint = int.MaxValue;

                if (MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionPoint() != null)
                {
                    var optionpoint = MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionPoint();
                    if (optionpoint.Montant)
                        foreach (var item in optionpoint.ListMontant)
                            if (item[1] < Qte) Qte = item[1];
                    if (optionpoint.Pourcentage)
                        foreach (var item in optionpoint.ListPourcentage)
                            if (item[1] < Qte) Qte = item[1];
                }

                // Gift-triggering cards also count their MontantMonnaie selector amounts as
                // thresholds.
                if (MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionDeclancheur() != null &&
                    MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionDeclancheur().Cadeau)
                    foreach (var item in MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetSelecteurs())
                        if (item.Type == TypeSelecteur.MontantMonnaie)
                            if (Qte > item.Donnee) Qte = item.Donnee;


                // Nothing lowered Qte, so no point option or selector applies and the minimum
                // stays unreachable.
                if (Qte == decimal.MaxValue)
                {
                    _MinPoint = int.MaxValue;
                    return;
                }


                // Example: thresholds 50.5 and 30 plus a selector of 40 give Qte 30, so MinPoint
                // is 30; 30.9 would truncate to 30. A value beyond int range makes Convert.ToInt32
                // throw.
                _MinPoint = Convert.ToInt32(Math.Truncate(Qte));

            }

            public void CalculTotalCarte(MetierDebit MetierDebit, ref decimal MontantDeb, ref int QteDeb, TOptionCarte OptionCarte)
            {
                // Article discounts are recomputed first so that the remise values read below are
                // current.
                MetierDebit.Calcule_Remise_Article();

                // Cards excluded from discounted sales give a zero total and zero quantity when
                // the till discount search matches.
                if (OptionCarte.SansRemise && MetierDebit.RechercherRemiseCaisse(OptionCarte.SansRB))
                {
                    MontantDeb = 0;
                    QteDeb = 0;
                    return;
                }

                MontantDeb = 0;
                QteDeb = 0;
                foreach (var item in MetierDebit.GetDetVtes())
                {

                    // Gift lines never count toward the card total.
                    if (item.InfoCadeaux != null)
                        continue;


                    // Reads as Filtre false OR (behaviour not Non AND (ArtErr OR code exists)):
                    // without a filter every non-gift line counts.
                    if (OptionCarte.Filtre == false || item.OptionCarteComportement != OptionCarteComportement.Non
                        && (OptionCarte.ArtErr || !item.IsCodeInexistant()))
                    {

                        // With SansSolde, sale or promotion lines are left out of both the amount
                        // and the quantity.
                        if (OptionCarte.SansSolde)
                        {
                            if (!item.IsSoldeOrPromo)
                            {
                                MontantDeb += item.PVTSaisie;
                                QteDeb += item.QT_Vte;
                            }
                        }
                        else
                        {
                            MontantDeb += item.PVTSaisie;
                            QteDeb += item.QT_Vte;
                        }
                    }
                }



                // The "rf" discount is subtracted without letting the sign flip. Example: a total
                // of 100 with a discount of 120 gives -20, which is clamped to 0.
                if (MontantDeb >= 0)
                {
                    MontantDeb -= MetierDebit.RechercherRemise(MetierDebit.RechercherReg("rf"));

                    if (MontantDeb < 0)
                        MontantDeb = 0;
                }
                else
                {
                    MontantDeb -= MetierDebit.RechercherRemise(MetierDebit.RechercherReg("rf"));

                    // For a negative (return) total, a result that turns positive is clamped to 0.
                    // Example: -50 minus -80 gives 30, then 0.
                    if (MontantDeb > 0)
                        MontantDeb = 0;

                }
            }


            /// <summary>
            /// Walks a line one unit at a time against a tier counter shared across calls. It
            /// returns true when the next unit would push qtepalier past qtepalierMax; false means
            /// every unit fitted.
            /// </summary>
            private bool CalculArticle(MetierDebit MetierDebit, ref decimal MontantDebArticle, DetVte detvte, int qtepalierMax, ref int qtepalier)
            {

                // The loop runs once per unit in absolute quantity; a zero quantity skips it and
                // returns false.
                for (int j = 0; j < Math.Abs(detvte.QT_Vte); j++)
                {
                    if (detvte.QT_Vte != 0)
                    {
                        // Adds +1 for a sold unit and -1 for a returned unit, so returns never
                        // exceed the maximum.
                        qtepalier += detvte.QT_Vte / Math.Abs(detvte.QT_Vte);

                        // The check comes before the unit's amount is added, so the unit that
                        // overflows the tier is not counted.
                        if (qtepalier > qtepalierMax)
                        {
                            return true;
                        }

                        // Adds the net unit price. Example: QT 3, PVT 30, RemiseTTC 3 adds 9 per
                        // unit; with qtepalier 1 and max 2, one unit (9) is added and the method
                        // returns true.
                        MontantDebArticle += (detvte.PVT - detvte.RemiseTTC) / Math.Abs(detvte.QT_Vte);
                    }

                }

                return false;
            }

            #endregion
        }

        #endregion
    }

    #endregion


}
