/*
 * Wraps one sale line, held in the `_DetVte` record, and turns it into display text, lookups on
 * its linked records, and price, quantity, discount and tax figures. Lookups follow the linked
 * tables critmod → modele, article, vterfs, libelleproduit and rev_vendeur. When critmod does not
 * have `IsPrimaryKey` set, most accessors fall back to vterfs or return a neutral default. Every
 * price rule branches on `GetMagasinEnPvht()`: in that mode the unit HT price and pvtht are the
 * inputs, otherwise pv and pvt are. Each setter that changes a stored amount writes its raw fields
 * first, then calls `CalCulSurModification`, which recomputes all derived amounts from them.
 */
using System;
using System.Collections.Generic;
using TemplateObjet.API;
using RepMetier;
using RepCommon;
using LoadResources;
using ralrifen_Clients;

namespace evroBex
{
    public partial class MetierDebit
    {
        #region " DetVte "

        public partial class DetVte : MetierData
        {
            #region " Affichage "

            /// <summary>
            /// Builds the line's description from the `TypeAffichageVte` setting. `Type` controls
            /// whether the bracketed barcode is included. The two exact-value modes
            /// (`modeleMagasin`, `marqueReferenceCategorieComplet`) are tested with `==` and return
            /// early. Only any other value reaches the bit tests below, so those flags are ignored
            /// in the two fixed layouts.
            /// </summary>
            internal string _FormatDescriptif(bool Type = true)
            {
                // Casting to object makes this a plain null check on the raw field value. A null
                // code skips all catalogue lookups and goes to the vterfs branch at the end.
                if ((object)_DetVte["code"] != null)
                {
                    // The code is treated as a known item only when its linked critmod has
                    // `IsPrimaryKey` set. Otherwise the else branch reports it as not found.
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    // The nested model record is read only inside this branch, so it is never
                    // reached for an unresolved code.
                    if (critmod.IsPrimaryKey)  //CM
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        // Entries are collected in order and then joined by
                        // `FormatString.SansChaineVide`.
                        List<String> OListe = new List<string>();

                        ///Metier  gere le formatageInfosArticle du code
                        if ((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte == (Int32)TMAffichage.modeleMagasin)
                        {
                            // The "§" markers are added as list entries of their own, one after
                            // the model label and one after the size. What they produce in the
                            // final text is up to `SansChaineVide`.
                            OListe.Add(TemplateObjet.API.FormatString.Style((String)modele["libelle"]) + "§");

                            String chaine = "";
                            //Operation Niveau 2/3/4
                            String[] Niveaux = ((String)critmod.GetTable("niveau2")["libelle"]).Split('|');
                            if (Niveaux.Length > 1)
                                chaine += FormatString.SansChaineVide(Niveaux[1].ToLower().Trim().Trim('\\', '/').Trim());

                            // Levels 3 and 4 are prefixed with "/" even when the level before was
                            // skipped. This can leave "//" or a leading "/", which the
                            // replacements at the return tidy up.
                            Niveaux = ((String)critmod.GetTable("niveau3")["libelle"]).Split('|');
                            if (Niveaux.Length > 1)
                                chaine += "/" + FormatString.SansChaineVide(Niveaux[1].ToLower().Trim().Trim('\\', '/').Trim());

                            Niveaux = ((String)critmod.GetTable("niveau4")["libelle"]).Split('|');
                            if (Niveaux.Length > 1)
                                chaine += "/" + FormatString.SansChaineVide(Niveaux[1].ToLower().Trim().Trim('\\', '/').Trim());
                            // All three levels go in as a single entry.
                            OListe.Add(chaine);

                            // The size label comes from the article's libtaille record and is
                            // shown uppercased in parentheses.
                            TClassTable libtaille = _DetVte.GetTable("article").GetTable("libtaille");
                            OListe.Add(String.Format("({0})", ((String)libtaille["libelle"]).ToUpper()));

                            OListe.Add("§");
                            if (Type)
                            {
                                // In this layout the barcode comes after the size rather than
                                // first.
                                OListe.Add(String.Format("[{0}]", FormatString.FormatageCodeBarre((String)_DetVte["code"])));
                            }
                            // Only the part of `code_modele` before the first '|' is shown,
                            // uppercased.
                            OListe.Add(((String)modele["code_modele"]).ToUpper().Split('|')[0]);

                            // "//" becomes "/", and a slash next to a space is removed. For
                            // example, "shoes//kids" becomes "shoes/kids", and "a /b" becomes "a
                            // b".
                            return FormatString.SansChaineVide(OListe).Replace("//", "/").Replace(" /", " ").Replace("/ ", " ");
                        }
                        ///Fin


                        if (Type)
                        {
                            // In the remaining layouts the bracketed barcode, when wanted, is the
                            // first entry.
                            OListe.Add(String.Format("[{0}]", FormatString.FormatageCodeBarre((String)_DetVte["code"])));
                        }
                        // The complete layout is always brand, first category, model label and
                        // then the level-2 label, whatever flags are set.
                        if ((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte == (Int32)TMAffichage.marqueReferenceCategorieComplet)
                        {
                            OListe.Add(TemplateObjet.API.FormatString.Style(LibMarque));
                            OListe.Add(TemplateObjet.API.FormatString.Style(Categorie1));
                            OListe.Add(TemplateObjet.API.FormatString.Style((String)modele["libelle"]));

                            TClassTable lib2 = critmod.GetTable("niveau2");
                            OListe.Add(FormatString.SansChaineVide(TemplateObjet.API.FormatString.Style(TemplateObjet.API.FormatString.Style((String)lib2["libelle"]))));

                            return FormatString.SansChaineVide(OListe);
                        }
                        // From here `TypeAffichageVte` is read as a bit mask, where each
                        // `TypeInfoArtMag` value is a bit position. Entries always come out in
                        // this fixed order. For example, with only the REFERENCE and MARQUE bits
                        // set, the result is the barcode, then the uppercased model code, then the
                        // brand.
                        if (((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte & (1 << (Int32)TypeInfoArtMag.REFERENCE)) != 0)
                        {
                            OListe.Add(((String)modele["code_modele"]).ToUpper());
                        }
                        if (((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte & (1 << (Int32)TypeInfoArtMag.LIBELLE)) != 0)
                        {
                            OListe.Add(TemplateObjet.API.FormatString.Style((String)modele["libelle"]));
                        }
                        if (((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte & (1 << (Int32)TypeInfoArtMag.MARQUE)) != 0)
                        {
                            OListe.Add(TemplateObjet.API.FormatString.Style(LibMarque));
                        }
                        if (((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte & (1 << (Int32)TypeInfoArtMag.CATEGORIE1)) != 0)
                        {
                            OListe.Add(TemplateObjet.API.FormatString.Style(Categorie1));
                        }
                        if (((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte & (1 << (Int32)TypeInfoArtMag.HIERARCHIE)) != 0)
                        {
                            // The four hierarchy level labels are merged into one entry by
                            // `SansChaineVide` rather than added separately.
                            TClassTable lib1 = critmod.GetTable("niveau1"), lib2 = critmod.GetTable("niveau2"), lib3 = critmod.GetTable("niveau3"), lib4 = critmod.GetTable("niveau4");
                            OListe.Add(FormatString.SansChaineVide(TemplateObjet.API.FormatString.Style((String)lib1["libelle"]), TemplateObjet.API.FormatString.Style((String)lib2["libelle"]), TemplateObjet.API.FormatString.Style((String)lib3["libelle"]), TemplateObjet.API.FormatString.Style((String)lib4["libelle"])));
                        }
                        if (((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte & (1 << (Int32)TypeInfoArtMag.NIVEAU2)) != 0)
                        {
                            TClassTable lib2 = critmod.GetTable("niveau2");
                            OListe.Add(FormatString.SansChaineVide(TemplateObjet.API.FormatString.Style((String)lib2["libelle"])));
                        }
                        if (((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte & (1 << (Int32)TypeInfoArtMag.TAILLE)) != 0)
                        {
                            // TAILLE shows the critmod record's own libelle, while LIBELLETAILLE
                            // below shows the article's size label in parentheses.
                            OListe.Add(TemplateObjet.API.FormatString.Style((String)critmod["libelle"]));
                        }
                        if (((Int32)_MetierDebit._ParamsValues.LocalComportement.OptionVente.TypeAffichageVte & (1 << (Int32)TypeInfoArtMag.LIBELLETAILLE)) != 0)
                        {
                            TClassTable libtaille = _DetVte.GetTable("article").GetTable("libtaille");
                            OListe.Add(String.Format("({0})", ((String)libtaille["libelle"]).ToUpper()));
                        }
                        return FormatString.SansChaineVide(OListe);
                    }
                    else
                    {
                        // This text is built with `LoadPack.StringFormat` around the formatted
                        // barcode.
                        return LoadPack.StringFormat("[{0}] Article inexistant", FormatString.FormatageCodeBarre((String)_DetVte["code"]));
                    }
                }
                else
                {
                    // Lines without a code are described from their vterfs record through
                    // `ProcedureFormatage.PSousFamille`, with null as the second argument.
                    TClassTable vterfs = _DetVte.GetTable("vterfs");
                    return ProcedureFormatage.PSousFamille(_MetierDebit._ParamsValues, null, (String)vterfs["code_rfs"], (String)vterfs["libelle"]);
                }
            }
            #endregion

            #region " Proriété relevant de DetVte/Critmod/Modele/ et Reference "

            /// <summary>
            /// True only when a code is set but its critmod does not resolve. This is the same case
            /// that `_FormatDescriptif` labels "Article inexistant". A null code returns false.
            /// </summary>
            public bool IsCodeInexistant()
            {
                if ((Object)_DetVte["code"] != null)
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (!critmod.IsPrimaryKey)   //CM
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Brand name from the model's modmarque record, or "" when critmod does not resolve.
            /// `_FormatDescriptif` uses it for the brand entries.
            /// </summary>
            public String LibMarque
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod.IsPrimaryKey)   //CM
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        TClassTable modmarque = modele.GetTable("modmarque");
                        return (String)modmarque["nom"];
                    }
                    else
                        return "";
                }
            }

            /// <summary>
            /// Unlike the brand and categories, this always has a source: the model's modrfs label
            /// for resolved codes, otherwise the line's own vterfs label.
            /// </summary>
            public String LibelleRFS
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod.IsPrimaryKey)   //CM
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        TClassTable modrfs = modele.GetTable("modrfs");
                        return (String)modrfs["libelle"];
                    }
                    else
                    {
                        return (String)_DetVte.GetTable("vterfs")["libelle"];
                    }
                }
            }

            /// <summary>
            /// Same two-source rule as `LibelleRFS`, but reading `code_rfs`.
            /// </summary>
            public String Code_RFS
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod.IsPrimaryKey)   //CM
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        TClassTable modrfs = modele.GetTable("modrfs");
                        return (String)modrfs["code_rfs"];
                    }
                    else
                    {
                        return (String)_DetVte.GetTable("vterfs")["code_rfs"];
                    }
                }
            }

            /// <summary>
            /// Category labels 1 to 4 follow one pattern: the model's categorieN libelle, or ""
            /// when critmod does not resolve.
            /// </summary>
            public String Categorie1
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod.IsPrimaryKey)   //CM
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        TClassTable categorie1 = modele.GetTable("categorie1");
                        return (String)categorie1["libelle"];
                    }
                    else
                        return "";
                }
            }
            public String Categorie2
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod.IsPrimaryKey)   //CM
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        TClassTable categorie2 = modele.GetTable("categorie2");
                        return (String)categorie2["libelle"];
                    }
                    else
                        return "";
                }
            }
            public String Categorie3
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod.IsPrimaryKey)   //CM
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        TClassTable categorie3 = modele.GetTable("categorie3");
                        return (String)categorie3["libelle"];
                    }
                    else
                        return "";
                }
            }
            public String Categorie4
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod.IsPrimaryKey)   //CM
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        TClassTable categorie4 = modele.GetTable("categorie4");
                        return (String)categorie4["libelle"];
                    }
                    else
                        return "";
                }
            }

            /// <summary>
            /// The nullable casts return null when the field is empty instead of throwing.
            /// </summary>
            public Int64? GetNoDetVte()
            {
                return (Int64?)_DetVte["no_detvte"];
            }
            public Int64? GetNoArticle()
            {
                return (Int64?)_DetVte["no_article"];
            }

            /// <summary>
            /// Unlike the other critmod accessors, this one also guards against `GetTable`
            /// returning null.
            /// </summary>
            public Int64? GetNoCritMod()
            {
                TClassTable critmod = _DetVte.GetTable("critmod");
                if (critmod != null && critmod.IsPrimaryKey)
                    return (Int64)critmod["no_critmod"];
                return null;
            }

            /// <summary>
            /// Type du modèle disponible via critmod
            /// </summary>
            public TypeModeles GetTypeModeles()
            {
                // Only the bits under `TypeModeles.MASK` in the model flag count. `INCONNU` is
                // returned for unresolved lines. `GetStock` relies on this to spot service models.
                TClassTable critmod = _DetVte.GetTable("critmod");
                if (critmod.IsPrimaryKey)
                    return (TypeModeles)((Int32)critmod.GetTable("modele")["flag"] & (Int32)TypeModeles.MASK);
                return TypeModeles.INCONNU;
            }

            public long? GetNoSousFamille()
            {
                // The sub-family number is read from vterfs only when that record resolves,
                // otherwise null.
                TClassTable rfs = _DetVte.GetTable("vterfs");
                if (rfs.IsPrimaryKey)
                    return (Int64)rfs["no_sous_famille"];
                return null;
            }

            public long? GetNoSequencePhoto()
            {
                TClassTable critmod = _DetVte.GetTable("critmod");
                // The photo sequence number may itself be null, so the cast keeps it nullable.
                if (critmod.IsPrimaryKey)
                    return (Int64?)critmod["no_sequencephoto"];
                return null;
            }


            /// <summary>
            /// Retourne les informations du vendeur
            /// </summary>
            public Vendeur GetVendeur()
            {
                // Builds a `Vendeur` from the attached rev_vendeur record, plus `no_vendeur` from
                // the line itself. Both `no_vendeur` and `no_rev_user` must be set, because
                // unboxing null to `Int64` throws. `code_user` goes through `Convert.ToInt32`.
                TClassTable rev_vendeur = _DetVte.GetTable("rev_vendeur");
                return new MetierDebit.Vendeur(Convert.ToInt32(rev_vendeur["code_user"]), (String)rev_vendeur["nom"], (String)rev_vendeur["prenom"], (Int64)_DetVte["no_vendeur"], (Int64)rev_vendeur["no_rev_user"]);
            }

            /// <summary>
            /// Affecte les données vendeur en TableIndependanteRead
            /// </summary>
            internal void SetVendeur(Vendeur Donnees)
            {
                // A write-mode rev_vendeur table is built in the business context and attached to
                // the line. `no_rev_user` and `no_vendeur` are also copied onto the line, so a
                // later `GetVendeur` reads matching values from both places.
                TClassTable rev_vendeur = new TClassTable(new Ref_Rev_User(TypeRW.Write, "rev_vendeur"), _MetierDebit._ContexteCMetier);
                rev_vendeur["code_user"] = Donnees.Code_Vendeur;
                rev_vendeur["nom"] = Donnees.Nom;
                rev_vendeur["prenom"] = Donnees.Prenom;
                rev_vendeur["no_rev_user"] = Donnees.No_Rev_User;
                _DetVte.SetTableIndependantRead("rev_vendeur", rev_vendeur);
                _DetVte["no_rev_user"] = Donnees.No_Rev_User;
                _DetVte["no_vendeur"] = Donnees.No_Vendeur;
            }

            /// <summary>
            /// Affecte un vendeur depuis son number rev_user
            /// </summary>
            public void SetVendeur(RepGestionBase.ContexteMetier ContexteMetier, Int64 no_vendeur)
            {
                // Looks up the seller by number through `_MetierDebit._GetVendeur`, then stores it
                // with the internal overload.
                SetVendeur(_MetierDebit._GetVendeur(ContexteMetier, no_vendeur));
            }

            /// <summary>
            /// A unit on the linked libelleproduit record wins. Otherwise the model's unit is used,
            /// and `INCONNU` when there is no critmod or the model does not resolve.
            /// </summary>
            public SystemeMetrique SystemeMetrique
            {
                get
                {
                    TClassTable libprod = _DetVte.GetTable("libelleproduit");
                    if (libprod != null && (Object)libprod["unite"] != null)
                        return (SystemeMetrique)(Int32)libprod["unite"];
                    else
                        return _SystemeMetrique;
                }
            }
            internal SystemeMetrique _SystemeMetrique
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod != null)
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        if (modele.IsPrimaryKey)
                            return (SystemeMetrique)(Int32)modele["unite"];
                        else
                            return SystemeMetrique.INCONNU;
                    }
                    else
                        return SystemeMetrique.INCONNU;
                }
            }

            /// <summary>
            /// Same priority as `SystemeMetrique`: libelleproduit's `tailleenvente` first, then the
            /// model's value. The fallback is 1 when no model resolves.
            /// </summary>
            public Int32 TailleEnVente
            {
                get
                {
                    TClassTable libprod = _DetVte.GetTable("libelleproduit");
                    if ((Object)libprod["tailleenvente"] != null)
                        return (Int32)libprod["tailleenvente"];
                    else
                        return _TailleEnVente;
                }
            }
            internal Int32 _TailleEnVente
            {
                get
                {
                    TClassTable critmod = _DetVte.GetTable("critmod");
                    if (critmod != null)
                    {
                        TClassTable modele = critmod.GetTable("modele");
                        if (modele.IsPrimaryKey)
                            return (Int32)modele["tailleenvente"];
                        else
                            return 1;
                    }
                    else
                        return 1;
                }
            }

            /// <summary>
            /// converti la quantité en Object[]{(Int32)quantité,(String)quantité metrique avec unité}
            /// </summary>
            /// <returns>Object[]{(Int32)quantité,(String)quantité metrique avec unité}</returns>
            public Object[] GetQteVteMetrique()
            {
                // The unit and sale size are read through the public properties, so the
                // libelleproduit overrides apply. The raw quantity is returned next to the text
                // from `ConvertionMetrique.AfficheQte`.
                SystemeMetrique unit = SystemeMetrique;
                Int32 taille = TailleEnVente;
                Int32 qte = (Int32)_DetVte["qt_vte"];
                return new object[] { qte, ConvertionMetrique.AfficheQte(unit, qte, taille) };
            }
            #endregion

            #region " Proriété DetVte "

            /// <summary>
            /// The setter only acts when the value changes. It rebuilds the line total from `PVS`
            /// times the quantity, then runs the full recalculation with loyalty, because
            /// `CalCulSurModification` is called with its default `true`.
            /// </summary>
            public Int32 QT_Vte
            {
                get { return (Int32)_DetVte["qt_vte"]; }
                set
                {
                    Int32? oldValue = (Int32?)_DetVte["qt_vte"];
                    if (oldValue != value)
                    {
                        _DetVte["qt_vte"] = value;
                        // A prepaid-card line always keeps a quantity of 1. The total below reads
                        // `QT_Vte` back, so setting 3 on such a line stores 1, and the total
                        // becomes `PVS` × 1.
                        if (DonneeCartePrePayer != null)
                            _DetVte["qt_vte"] = (Int32?)1;
                        if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        {
                            // In HT mode the HT total pvtht is rebuilt. In the else branch the TTC
                            // total pvt is rebuilt.
                            _DetVte["pvtht"] = _RoundTruncate(this.PVS * this.QT_Vte);
                            // A points sale stores a zero money total. Its cost in points is the
                            // unit price converted by `_CalculPoint` times the quantity. The
                            // status is set to `enPoint`, and a fresh `InfoCadeaux` carries the
                            // points and the item code.
                            if (VenteEnPoint)
                            {
                                PointCadeaux = _CalculPoint(PvUHT) * QT_Vte;
                                _DetVte["pvtht"] = 0M;
                                _DetVte["statutvte"] = (Int32)StatutVte.enPoint;
                                InfoCadeaux = new MetierCarteClient.InfoCadeaux();
                                InfoCadeaux.Point = PointCadeaux;
                                InfoCadeaux.code_barre = Code;
                            }
                        }
                        else
                        {
                            _DetVte["pvt"] = _RoundTruncate(this.PVS * this.QT_Vte);
                            if (VenteEnPoint)
                            {
                                PointCadeaux = _CalculPoint(PV) * QT_Vte;
                                _DetVte["pvt"] = 0M;
                                _DetVte["statutvte"] = (Int32)StatutVte.enPoint;
                                InfoCadeaux = new MetierCarteClient.InfoCadeaux();
                                InfoCadeaux.Point = PointCadeaux;
                                InfoCadeaux.code_barre = Code;
                            }
                        }
                        CalCulSurModification();
                    }
                }
            }

            /// <summary>
            /// The TTC unit price is stored in pv.
            /// </summary>
            public Decimal PV
            {
                get
                {
                    return (Decimal)_DetVte["pv"];
                }
                set
                {
                    // In HT mode pv is only derived by `CalCulSurModification`, so a direct set is
                    // ignored.
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        return;
                    if ((Decimal)_DetVte["pv"] != value)
                    {
                        _DetVte["pv"] = value;
                        // The TTC total is rebuilt from `PVS`, and the points handling and
                        // recalculation match the quantity setter.
                        _DetVte["pvt"] = _RoundTruncate(this.PVS * this.QT_Vte);
                        if (VenteEnPoint)
                        {
                            PointCadeaux = _CalculPoint(PV) * QT_Vte;
                            _DetVte["pvt"] = 0M;
                            _DetVte["statutvte"] = (Int32)StatutVte.enPoint;
                            InfoCadeaux = new MetierCarteClient.InfoCadeaux();
                            InfoCadeaux.Point = PointCadeaux;
                            InfoCadeaux.code_barre = Code;
                        }
                        CalCulSurModification();
                    }
                }
            }

            /// <summary>
            /// The discount is the entered unit price times the quantity, minus the entered total.
            /// For example, 20 × 3 − 54 gives 6.
            /// </summary>
            public Decimal PVRemise
            {
                get
                {
                    return this.PVUSaisie * this.QT_Vte - this.PVTSaisie;
                }
                set
                {
                    // Setting 6 on that line stores a total of 60 − 6 = 54, then `PVS` = 54 / 3 =
                    // 18, rounded to `TailleDecimal`. A zero quantity makes this division throw
                    // `DivideByZeroException`.
                    this.PVTSaisie = this.PVUSaisie * this.QT_Vte - _RoundTruncate(value);
                    PVS = Math.Round(this.PVTSaisie / this.QT_Vte, _MetierDebit._MetierJourneeVente._ParamsValues.LocalComportement.TailleDecimal);
                    // A non-zero discount takes its status from `GetAutoStatut`, and a zero
                    // discount resets the status to `Normal`.
                    if (value != 0)
                        this.Statut = GetAutoStatut();
                    else
                        this.Statut = StatutVte.Normal;
                }
            }

            /// <summary>
            /// Routes the entered unit price to `PvUHT` in HT mode or to `PV` otherwise, so callers
            /// need not know the mode.
            /// </summary>
            public Decimal PVUSaisie
            {
                get
                {
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        return PvUHT;
                    else
                        return PV;
                }
                set
                {
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        PvUHT = value;
                    else
                        PV = value;
                }
            }

            /// <summary>
            /// Routes the entered total to `PVTHT_Reel` in HT mode or to `PVT` otherwise.
            /// </summary>
            public Decimal PVTSaisie
            {
                get
                {
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        return this.PVTHT_Reel;
                    else
                        return PVT;
                }
                set
                {
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        this.PVTHT_Reel = value;
                    else
                        PVT = value;
                }
            }

            /// <summary>
            /// True only for a resolved article whose stored unit price differs from the article's
            /// list price, with both the unit price and the line total non-zero. A zero-priced or
            /// zero-total line therefore never counts as modified.
            /// </summary>
            public bool IsPVUModifier
            {
                get
                {
                    if (this.IsArticle())
                    {
                        TClassTable article = _DetVte.GetTable("article");
                        // A missing HT list price is written as 0 into the article record before
                        // comparing, which avoids unboxing null.
                        if ((Object)article["pvaht"] == null)
                            article["pvaht"] = 0M;
                        if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                            return (Decimal)_DetVte["pvuht"] != (Decimal)article["pvaht"] && (Decimal)_DetVte["pvuht"] != 0 && (Decimal)_DetVte["pvtht"] != 0;
                        else
                            return (Decimal)_DetVte["pv"] != (Decimal)article["pva"] && (Decimal)_DetVte["pv"] != 0 && (Decimal)_DetVte["pvt"] != 0;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Stored total pvt.
            /// </summary>
            public Decimal PVT
            {
                get
                {
                    // In HT mode the stored pvt is returned unchanged. Otherwise the automatic
                    // article discount is subtracted from it.
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        return (Decimal)_DetVte["pvt"];
                    else
                        return ((Decimal)_DetVte["pvt"] - this.RemiseAutoArticle);
                }
                set
                {
                    // In HT mode the TTC total is derived, so setting it is ignored.
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        return;
                    // The new value is compared with the raw stored pvt before it is rounded.
                    if ((Decimal)_DetVte["pvt"] != value)
                    {
                        value = _RoundTruncate(value);
                        // A zero quantity is first raised to 1 through the quantity setter, which
                        // also triggers its own recalculation. This keeps the divisions below from
                        // dividing by zero.
                        if (this.QT_Vte == 0)
                            QT_Vte = 1;
                        // For lines without a resolved critmod, the unit price is raised to the
                        // new per-unit amount when it is zero or lower. A critmod line only takes
                        // a unit price from the total when it had none.
                        if (!this.IsCritMod)
                        {
                            if (this.PV == 0 || Math.Abs(value / this.QT_Vte) > this.PV)
                                this.PV = Math.Abs(value / this.QT_Vte);
                        }
                        if (this.IsCritMod && this.PV == 0)
                            this.PV = Math.Abs(value / this.QT_Vte);
                        // The magnitude comes from the value and the sign from the quantity. For
                        // example, a value of 30 with a quantity of −2 stores 30 × −2 / 2 = −30.
                        _DetVte["pvt"] = Math.Abs(value) * QT_Vte / Math.Abs(QT_Vte);
                        // After `SetSolde` is applied with the current percentage, the entered
                        // total is written again whenever a percentage discount is set.
                        SetSolde(this.PourcentageDeRemiseArticle, StatutVte.Normal);
                        if (this.PourcentageDeRemiseArticle != 0)
                            _DetVte["pvt"] = Math.Abs(value) * QT_Vte / Math.Abs(QT_Vte);
                        CalCulSurModification(true);
                    }
                }
            }

            /// <summary>
            /// Whole-line TTC discount.
            /// </summary>
            public Decimal RemiseTTC
            {
                get
                {
                    return (Decimal)_DetVte["remise"];
                }
                internal set
                {
                    // Writing it derives `RemiseHT` by taking out the VAT included in the
                    // discount. It then recalculates without adding loyalty.
                    if ((Decimal)_DetVte["remise"] != value)
                    {
                        _DetVte["remise"] = value;
                        RemiseHT = RemiseTTC - RemiseTVA;
                        CalCulSurModification(false);
                    }
                }
            }
            public Decimal RemiseHT
            {
                get
                {
                    return (Decimal)_DetVte["remiseht"];
                }
                private set
                {
                    _DetVte["remiseht"] = value;
                }
            }

            /// <summary>
            /// Uses `Taxe1` as a 1 + rate factor. For example, 12 TTC with `Taxe1` = 1.20 gives 12
            /// × 0.20 / 1.20 = 2 of VAT, so `RemiseHT` becomes 10.
            /// </summary>
            private Decimal RemiseTVA
            {
                get
                {
                    return Math.Round(RemiseTTC * (Taxe1 - 1M) / Taxe1, _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                }
            }

            /// <summary>
            /// These discount fields may be null, and read as 0 in that case.
            /// </summary>
            public Decimal RemiseAutoRu
            {
                get
                {
                    if ((object)_DetVte["remiseautoru"] != null)
                        return (Decimal)_DetVte["remiseautoru"];
                    else
                        return 0;
                }
                internal set
                {
                    _DetVte["remiseautoru"] = value;
                }
            }
            public Decimal RemiseRE
            {
                get
                {
                    if ((object)_DetVte["remisere"] != null)
                        return (Decimal)_DetVte["remisere"];
                    else
                        return 0;
                }
                internal set
                {
                    _DetVte["remisere"] = value;
                }
            }
            public Decimal RemiseAutoArticle
            {
                get
                {
                    if ((object)_DetVte["remiseautoart"] != null)
                        return (Decimal)_DetVte["remiseautoart"];
                    else
                        return 0M;
                }
                internal set
                {
                    _DetVte["remiseautoart"] = value;
                }
            }

            /// <summary>
            /// True when the linked article record resolves.
            /// </summary>
            public bool IsArticle()
            {
                return _DetVte.GetTable("article").IsPrimaryKey;
            }

            /// <summary>
            /// Service models always report a stock of 1. A line with `IsPrimaryKey` set reports
            /// the article's stored stock, or 0 if the article does not resolve.
            /// </summary>
            public Int32 GetStock()
            {
                if (_DetVte.IsPrimaryKey)
                {
                    if (GetTypeModeles() == TypeModeles.service)
                        return 1;
                    TClassTable article = _DetVte.GetTable("article");
                    if (article.IsPrimaryKey)
                        return (Int32)article["stock"];
                    else
                        return 0;
                }
                else
                {
                    // Any other line subtracts the quantity recorded in `_MetierDebit._DicVte` for
                    // the same article number. For example, a stock of 5 with 2 recorded gives 3.
                    Int32 stocktmp = 0;
                    TClassTable article = _DetVte.GetTable("article");
                    if (article.IsPrimaryKey)
                    {
                        Int64 no_article = (Int64)article["no_article"];
                        Int32 stock = (Int32)article["stock"];
                        if (_MetierDebit._DicVte.ContainsKey(no_article))
                            stocktmp = stock - _MetierDebit._DicVte[no_article];
                        else
                            stocktmp = stock;
                    }
                    if (GetTypeModeles() == TypeModeles.service)
                        return 1;
                    return stocktmp;
                }
            }

            public RepCommon.TypeQuarantaine GetQuarantaine()
            {
                TClassTable critmod = _DetVte.GetTable("critmod");
                // The quarantine type is read from critmod, and is `Aucune` when critmod does not
                // resolve.
                if (critmod.IsPrimaryKey)
                    return (TypeQuarantaine)(Int32)critmod["quarantaine"];
                return TypeQuarantaine.Aucune;
            }

            /// <summary>
            /// Article-level discounts, TTC and HT. Their internal setters are used by
            /// `CalCulSurModification`.
            /// </summary>
            public Decimal RemiseArtTTC
            {
                get
                {
                    return (Decimal)_DetVte["remiseartttc"];
                }
                internal set
                {
                    _DetVte["remiseartttc"] = value;
                }
            }
            public Decimal RemiseArtHT
            {
                get
                {
                    return (Decimal)_DetVte["remiseartht"];
                }
                internal set
                {
                    _DetVte["remiseartht"] = value;
                }
            }

            /// <summary>
            /// HT unit price.
            /// </summary>
            public Decimal PvUHT
            {
                get
                {
                    return (Decimal)_DetVte["pvuht"];
                }
                set
                {
                    // It can only be set in HT mode. The incoming value is compared before
                    // rounding, then rounded and stored. The HT total and points handling follow
                    // the same pattern as the quantity setter.
                    if (!_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        return;
                    if ((Decimal)_DetVte["pvuht"] != value)
                    {
                        value = _RoundTruncate(value);
                        _DetVte["pvuht"] = value;
                        _DetVte["pvtht"] = _RoundTruncate(this.PVS * this.QT_Vte);
                        if (VenteEnPoint)
                        {
                            PointCadeaux = _CalculPoint(PvUHT) * QT_Vte;
                            _DetVte["pvtht"] = 0M;
                            _DetVte["statutvte"] = (Int32)StatutVte.enPoint;
                            InfoCadeaux = new MetierCarteClient.InfoCadeaux();
                            InfoCadeaux.Point = PointCadeaux;
                            InfoCadeaux.code_barre = Code;
                        }
                        CalCulSurModification();
                    }
                }
            }


            /// <summary>
            /// Recomputes every derived amount from the mode's input fields: pv in HT mode or pvuht
            /// in TTC mode, then the article discount, eco-tax, VAT, and pvtttc and pvtht or pvt.
            /// It does nothing until the total and taxe1 are both set. `AddFidelite` runs
            /// afterwards only when `CalFid` is true.
            /// </summary>
            internal void CalCulSurModification(bool CalFid = true)
            {
                if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                {
                    if ((Object)_DetVte["pvtht"] != null && (Object)_DetVte["taxe1"] != null)
                    {
                        // If the unit price is missing, it is derived from the real HT total and
                        // the quantity, and is always positive.
                        if ((Object)_DetVte["pvuht"] == null && this.QT_Vte != 0)
                            PvUHT = Math.Abs(PVTHT_Reel / this.QT_Vte);
                        // The HT branch applies two tax factors, `Taxe1_1` and `Taxe1_2`, to both
                        // the unit price and the model's eco-tax. For example, `PvUHT` = 10,
                        // `Taxe1_1` = 1.2, `Taxe1_2` = 1.0 and no eco-tax give pv = 10 + 2 + 0 =
                        // 12.
                        Decimal valueur_taxe1_1ht = Math.Round(PvUHT * (Taxe1_1 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        Decimal valueur_taxe1_2ht = Math.Round(PvUHT * (Taxe1_2 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        Decimal valeur_taxe1_1ttc = Math.Round(this.EcoTaxeHtSurModele * (Taxe1_1 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        Decimal valeur_taxe1_2ttc = Math.Round(this.EcoTaxeHtSurModele * (Taxe1_2 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        _DetVte["pv"] = (PvUHT + valueur_taxe1_1ht + valueur_taxe1_2ht + valeur_taxe1_1ttc + valeur_taxe1_2ttc);
                        // There is an article discount only when the list amount (quantity × unit
                        // price) exceeds the real HT total. Its TTC value adds the same two taxes.
                        // Otherwise both article discounts are reset to 0.
                        if (Math.Abs(this.QT_Vte * PvUHT) > Math.Abs(this.PVTHT_Reel))
                        {
                            RemiseArtHT = this.QT_Vte * PvUHT - this.PVTHT_Reel;
                            Decimal remiseArtTVA = Math.Round(RemiseArtHT * (Taxe1_1 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                            Decimal remiseArtTVA2 = Math.Round(RemiseArtHT * (Taxe1_2 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                            RemiseArtTTC = RemiseArtHT + remiseArtTVA + remiseArtTVA2;
                        }
                        else
                        {
                            RemiseArtTTC = 0;
                            RemiseArtHT = 0;
                        }

                        // `EcoTaxeHT` is set before the taxes that use it, and its setter also
                        // refreshes ecotaxettc.
                        EcoTaxeHT = EcoTaxeHtSurModele * this.QT_Vte;
                        Decimal taxe1 = Math.Round(PVTHT_Reel * (Taxe1_1 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        Decimal taxe1_2 = Math.Round(PVTHT_Reel * (Taxe1_2 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        Decimal ecoTaxe1 = Math.Round(EcoTaxeHT * (Taxe1_1 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        Decimal ecoTaxe1_2 = Math.Round(EcoTaxeHT * (Taxe1_2 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        // `TVA` includes the eco-tax taxes. However, pvtttc adds only the product
                        // taxes to pvtht, while the per-rate totals and pvt do include the eco-tax
                        // parts.
                        TVA = taxe1 + taxe1_2 + ecoTaxe1 + ecoTaxe1_2;
                        _DetVte["pvtttc"] = ((Decimal)_DetVte["pvtht"]) + (taxe1 + taxe1_2);
                        _DetVte["valeur_taxe1_1"] = ((Decimal)taxe1 + (Decimal)ecoTaxe1);
                        _DetVte["valeur_taxe1_2"] = ((Decimal)taxe1_2 + (Decimal)ecoTaxe1_2);
                        _DetVte["pvt"] = ((Decimal)_DetVte["pvtht"]) + EcoTaxeHT + TVA;
                        if (CalFid)
                            _MetierDebit.AddFidelite();
                    }
                }
                else
                {
                    if ((Object)_DetVte["pvt"] != null && (Object)_DetVte["taxe1"] != null)
                    {
                        // If the unit price is missing, it is derived from the TTC total and the
                        // quantity, and is always positive.
                        if ((Object)_DetVte["pv"] == null && this.QT_Vte != 0)
                            PV = Math.Abs(PVT / this.QT_Vte);
                        // The VAT included in the TTC unit price is taken out, and the model
                        // eco-tax is then subtracted. For example, PV = 12 with `Taxe1` = 1.2 and
                        // no eco-tax gives a VAT of 2, so pvuht = 10.
                        Decimal valueur_taxe1 = Math.Round(PV * (Taxe1 - 1M) / Taxe1, _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        _DetVte["pvuht"] = ((PV - valueur_taxe1) - EcoTaxeHtSurModele);

                        // `PVT` here already has the automatic article discount subtracted, so
                        // that discount is counted in `RemiseArtTTC`. For example, 2 × 12 against
                        // a stored 24 with an automatic discount of 3 gives 24 − 21 = 3.
                        if (Math.Abs(this.QT_Vte * PV) > Math.Abs(this.PVT))
                        {
                            RemiseArtTTC = this.QT_Vte * PV - PVT;
                            Decimal remiseArtTVA = Math.Round(RemiseArtTTC * (Taxe1 - 1M) / Taxe1, _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                            RemiseArtHT = RemiseArtTTC - remiseArtTVA;
                        }
                        else
                        {
                            RemiseArtTTC = 0;
                            RemiseArtHT = 0;
                        }

                        // Must come before pvtttc and the tax below, because `EcoTaxeTTC` reads
                        // the ecotaxettc value this setter writes.
                        EcoTaxeHT = EcoTaxeHtSurModele * this.QT_Vte;
                        // The TTC net total is the raw stored pvt minus the whole-line discount
                        // `RemiseTTC`.
                        _DetVte["pvtttc"] = ((Decimal)_DetVte["pvt"]) - RemiseTTC;
                        // Only the VAT included in the net total without its eco-tax is computed
                        // here. The eco-tax VAT is added next. For example, pvtttc = 24 with
                        // `Taxe1` = 1.2 and no eco-tax gives 4, so pvtht = 20.
                        Decimal taxe1 = Math.Round((((Decimal)_DetVte["pvtttc"]) - EcoTaxeTTC) * (Taxe1 - 1M) / Taxe1, _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                        TVA = taxe1 + EcoTaxeTVA;
                        // The TTC branch uses a single rate, so all VAT goes to `valeur_taxe1_1`
                        // and `valeur_taxe1_2` is zeroed.
                        _DetVte["valeur_taxe1_1"] = TVA;
                        _DetVte["valeur_taxe1_2"] = 0M;
                        _DetVte["pvtht"] = ((Decimal)_DetVte["pvtttc"] - TVA - EcoTaxeHT);
                        if (CalFid)
                            _MetierDebit.AddFidelite();
                    }
                }
            }


            /// <summary>
            /// Subtracts the model's HT eco-tax times the quantity from `PVT`, in either shop mode.
            /// </summary>
            public Decimal PVTSansEcoTaxe()
            {
                return this.PVT - this.EcoTaxeHtSurModele * this.QT_Vte;
            }


            /// <summary>
            /// Per-unit HT eco-tax from the model. It is 0 when the article does not resolve or the
            /// model value is null.
            /// </summary>
            private Decimal EcoTaxeHtSurModele
            {
                get
                {
                    if (IsArticle())
                    {
                        Object ecoTax = _DetVte.GetTable("critmod").GetTable("modele")["ecotaxeht"];
                        if (ecoTax != null)
                            return (Decimal)ecoTax;
                    }
                    return 0;
                }
            }

            /// <summary>
            /// Line eco-tax HT.
            /// </summary>
            public Decimal EcoTaxeHT
            {
                get
                {
                    return (Decimal)_DetVte["ecotaxeht"];
                }
                internal set
                {
                    // The setter keeps ecotaxettc in step. `EcoTaxeTVA` reads the HT value just
                    // stored, so these two writes must stay in this order.
                    _DetVte["ecotaxeht"] = value;
                    _DetVte["ecotaxettc"] = EcoTaxeHT + EcoTaxeTVA;
                }
            }
            /// <summary>
            /// Starts from an HT amount, so `Taxe1` − 1 is applied directly, without dividing by
            /// `Taxe1`.
            /// </summary>
            public Decimal EcoTaxeTVA
            {
                get
                {
                    return Math.Round(EcoTaxeHT * (Taxe1 - 1M), _MetierDebit._ParamsValues.LocalComportement.TailleDecimal);
                }
            }
            public Decimal EcoTaxeTTC
            {
                get
                {
                    return (Decimal)_DetVte["ecotaxettc"];
                }
            }

            public Decimal TVA
            {
                get
                {
                    return (Decimal)_DetVte["tva"];
                }
                internal set
                {
                    _DetVte["tva"] = value;
                }
            }
            /// <summary>
            /// The real line total in the shop's working mode: HT when `GetMagasinEnPvht()` is
            /// true, TTC otherwise.
            /// </summary>
            public Decimal PVT_Reel
            {
                get
                {
                    if (_MetierDebit._MetierJourneeVente._MetierMagasin.GetMagasinEnPvht())
                        return PVTHT_Reel;
                    else
                        return PVTTTC_Reel;
                }
            }
            public Decimal PVTTTC_Reel
            {
                get
                {
                    return (Decimal)_DetVte["pvtttc"];
                }
                internal set
                {
                    _DetVte["pvtttc"] = value;
                }
            }

            #endregion
        }
        #endregion
    }
}
