/*
 * Builds the list of rewards that a sale's customer card can redeem. Point cards first contribute
 * fixed-amount and percentage rewards taken from their point options. When the card's options
 * enable gifts, one product query per active card selector is run as a single UNION, and each row
 * becomes a product reward priced in points. SetCadeaux stores the result on the card, and only
 * when the sale has one.
 */
using Filters;
using RepCommon;
using RepGestionBase;
using RepGestionSQL;
using System;
using System.Collections.Generic;
using System.Text;
using TemplateObjet.API;
using evroBex;
using ralrifen_Clients;
using RepMetier;
using System.Data;
using System.Data.SqlClient;
using System.Linq.Expressions;

namespace evroBex
{
    public partial class MetierDebit : CMetier
    {
        internal partial class StandardIFid : IFid
        {
            #region cadeaux

            List<MetierCarteClient.InfoCadeaux> _LoadCadeaux(ContexteMetier ContexteMetier, MetierDebit MetierDebit)
            {
                List<MetierCarteClient.InfoCadeaux> Cadeaux = new List<MetierCarteClient.InfoCadeaux>();

                bool Declancheur = false;

                // Cards whose action is neither loyalty nor points add no rewards and leave the
                // product step switched off.
                switch (MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionCarte().ActionCarte)
                {
                    case TypeCarte.Fidelite:
                        Declancheur = MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionFidelite().Cadeau;
                        break;
                    case TypeCarte.Point:
                        TPoint OPoint = MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetOptionPoint();
                        Declancheur = OPoint.Cadeau;
                        if (OPoint.Montant)
                        {
                            // Each ListMontant entry is a pair, with the amount at index 0 and the
                            // point cost at index 1. The percentage entries below use the same
                            // layout.
                            foreach (var ListDonner in OPoint.ListMontant)
                            {
                                MetierCarteClient.InfoCadeaux MetierCadeaux = new MetierCarteClient.InfoCadeaux();
                                MetierCadeaux.Montant = ListDonner[0];
                                MetierCadeaux.Point = (int)ListDonner[1];
                                MetierCadeaux.cheque = OPoint.Cheque;
                                Cadeaux.Add(MetierCadeaux);
                            }
                        }
                        if (OPoint.Pourcentage)
                        {
                            foreach (var ListDonner in OPoint.ListPourcentage)
                            {
                                MetierCarteClient.InfoCadeaux MetierCadeaux = new MetierCarteClient.InfoCadeaux();
                                MetierCadeaux.Pourcentage = ListDonner[0];
                                MetierCadeaux.Point = (int)ListDonner[1];
                                MetierCadeaux.cheque = OPoint.Cheque;
                                Cadeaux.Add(MetierCadeaux);
                            }
                        }
                        break;
                }


                if (Declancheur)
                {
                    string sqlfilter = "";
                    UserFilterComponent UserFilterComponent = ContexteMetier.CreateFilter();
                    // Gives the filter component the base query, which has the same tables and
                    // aliases as the selector queries below, with 0 in the points column.
                    UserFilterComponent.FilterQuery("SELECT distinct m.code_modele, m.libelle, c.libelle, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, 0, "
                             + "0, "
                             + @"c.no_critmod, lt.no_libtaille FROM "
                             + "critmod AS c "
                             + @"LEFT JOIN critcode USING(no_critmod) "
                             + @"LEFT JOIN libtaille AS lt USING(no_libtaille) "
                             + @"LEFT JOIN modele AS m USING(no_modele) "
                             + @"LEFT JOIN niveau1 AS n1 USING (no_niveau1) "
                             + @"LEFT JOIN niveau2 AS n2 USING (no_niveau2) "
                             + @"LEFT JOIN niveau3 AS n3 USING(no_niveau3) "
                             + @"LEFT JOIN niveau4 AS n4 USING (no_niveau4)");

                    foreach (MetierTypeCarteClient.Selecteur SelecteurCarte in MetierDebit.MetierCarteClient.MetierTypeCarteClient.GetSelecteurs())
                    {
                        // Only selectors with quarantine activated and of type Ok produce a query.
                        if (SelecteurCarte.Quarantaine == TypeQuarantaine.Activer && SelecteurCarte.Type == TypeSelecteur.Ok)
                        {
                            // The filter component turns the selector's XML filter into a WHERE
                            // clause. An empty clause means the selector covers every row of the
                            // join.
                            UserFilterComponent.XMLFilter = SelecteurCarte.ParamSelecteur;
                            string SQLFilter = UserFilterComponent.SQLFilter;
                            string SQLSelecteur = "";

                            if (SQLFilter != "")
                            {
                                // The selector's Donnee is written as a literal in the tenth
                                // column, which becomes the reward's point cost. Convert.ToInt32
                                // throws if Donnee is not numeric.
                                SQLSelecteur = string.Format("{0} WHERE {1}",
                                                  "SELECT distinct m.code_modele, m.libelle, c.libelle, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, 0, " +
                                                  Convert.ToInt32(SelecteurCarte.Donnee) + ", "
                                                  + @"c.no_critmod, lt.no_libtaille FROM "
                                                  + "critmod AS c "
                                                  + @"LEFT JOIN critcode USING(no_critmod) "
                                                  + @"LEFT JOIN libtaille AS lt USING(no_libtaille) "
                                                  + @"LEFT JOIN modele AS m USING(no_modele) "
                                                  + @"LEFT JOIN niveau1 AS n1 USING (no_niveau1) "
                                                  + @"LEFT JOIN niveau2 AS n2 USING (no_niveau2) "
                                                  + @"LEFT JOIN niveau3 AS n3 USING(no_niveau3) "
                                                  + @"LEFT JOIN niveau4 AS n4 USING (no_niveau4)",
                                                  SQLFilter);
                            }
                            else
                            {
                                SQLSelecteur = "SELECT distinct m.code_modele, m.libelle, c.libelle, n1.libelle, n2.libelle, n3.libelle, n4.libelle, lt.libelle, 0, " +
                                                    Convert.ToInt32(SelecteurCarte.Donnee) + ", "
                                                    + @"c.no_critmod, lt.no_libtaille FROM "
                                                    + "critmod AS c "
                                                    + @"LEFT JOIN critcode USING(no_critmod) "
                                                    + @"LEFT JOIN libtaille AS lt USING(no_libtaille) "
                                                    + @"LEFT JOIN modele AS m USING(no_modele) "
                                                    + @"LEFT JOIN niveau1 AS n1 USING (no_niveau1) "
                                                    + @"LEFT JOIN niveau2 AS n2 USING (no_niveau2) "
                                                    + @"LEFT JOIN niveau3 AS n3 USING(no_niveau3) "
                                                    + @"LEFT JOIN niveau4 AS n4 USING (no_niveau4)";
                            }

                            // UNION drops identical rows. A product matched by two selectors
                            // therefore appears once when their point values are equal and twice
                            // when they differ.
                            sqlfilter = sqlfilter == "" ? SQLSelecteur : sqlfilter + " UNION " + SQLSelecteur;
                        }
                    }
                    if (sqlfilter != "")
                    {
                        // LIMIT 50 applies to the whole UNION. The callback also stops adding once
                        // the list holds 50 entries, counting the amount and percentage rewards
                        // already added.
                        ContexteMetier.SQLReader(sqlfilter + " LIMIT 50 ", data =>
                        {
                            if (Cadeaux.Count >= 50)
                                return;
                            List<string> Stg = new List<string>();
                            // Column 0 is the model code. Columns 3 to 6 are the level labels,
                            // joined with empty parts dropped. Column 7
                            // is the size label, shown in parentheses.
                            Stg.Add(data.DataReader.GetString(0).ToUpper());
                            Stg.Add(FormatString.SansChaineVide(FormatString.Style(data.DataReader.GetString(3)),
                                FormatString.Style(data.DataReader.GetString(4)), FormatString.Style(data.DataReader.GetString(5)), FormatString.Style(data.DataReader.GetString(6))));
                            Stg.Add(string.Format("({0})", data.DataReader.GetString(7).ToUpper()));
                            MetierCarteClient.InfoCadeaux tmpCadeaux = new MetierCarteClient.InfoCadeaux();
                            tmpCadeaux.Libelle = FormatString.SansChaineVide(Stg);
                            // Points come from column 9, the selector's Donnee. Columns 10 and 11
                            // identify the chosen product and size.
                            tmpCadeaux.Point = Convert.ToInt32(data.DataReader.GetValue(9)); // an integer column (the selector's points)
                            tmpCadeaux.No_CritMod = data.DataReader.GetInt64(10);
                            tmpCadeaux.No_LibTaille = data.DataReader.GetInt64(11);
                            Cadeaux.Add(tmpCadeaux);
                        });
                    }
                }
                return Cadeaux;
            }

            public void SetCadeaux(ContexteMetier ContexteMetier, MetierDebit MetierDebit)
            {
                // Sales without a card keep their current gift list untouched.
                if (MetierDebit.IsCarte())
                {
                    MetierDebit.MetierCarteClient.Cadeaux = LoadCadeaux(ContexteMetier, MetierDebit);
                }
            }
            #endregion

            private int _MinPoint = int.MaxValue;
        }
    }
}
