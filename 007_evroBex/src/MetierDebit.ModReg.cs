using System;
using RepCommon;
using RepGestionBase;
using RepMetier;
using ralrifen_GestionStock.Metier.Vente;

namespace evroBex
{
    public partial class MetierDebit
    {
        public partial class ModReg
        {
            /// <summary>Bon donné en règlement par cette ligne (bonlie), null sans bon.</summary>
            public MetierBon GetMetierRetourBon()
            {
                if (_ModReg["metierbonretour"] == null && _ModReg["no_bon"] != null)
                {
                    TClassTable bonlie = _ModReg.GetTable(TTable.BONLIE);
                    if (!bonlie.IsCreation) _ModReg["metierbonretour"] = MetierBon.CreateFromTable(bonlie);
                }
                return (MetierBon)_ModReg["metierbonretour"];
            }

            /// <summary>Bon émis par cette ligne (avoir rendu), null tant qu'il n'est pas créé.</summary>
            public MetierBon GetMetierEmissionBon() => (MetierBon)_ModReg["metierbonemis"];

            /// <summary>
            /// Bon à émettre pour une ligne négative d'un mode à bon (avoir, bon de réduction) :
            /// créé une fois, du montant rendu, puis rendu tel quel.
            /// </summary>
            public MetierBon GetMetierCreateBon(ContexteMetier ContexteMetier)
            {
                if (_ModReg["metierbonemis"] == null && Rg < 0 && (IsReg(ComportementReglement.Type_AVOIR_MINECO) || IsReg(ComportementReglement.Type_AVOIR_MINECO_COMPENSABE)
                    || IsReg(ComportementReglement.Type_AVOIR_MINECO_SUFF) || IsReg(ComportementReglement.Type_BONREDUCTION) || IsReg(ComportementReglement.Type_AVOIR_MINECO_NONUTILISABLE)))
                {
                    var bon = MetierBon.CreateBon(ContexteMetier);
                    bon.SetBonMontant(-Rg);
                    bon.SetBonTypeBon(IsReg(ComportementReglement.Type_BONREDUCTION) ? TemplateObjet.TType_Bon.ChAuto : TemplateObjet.TType_Bon.Avoir);
                    bon.SetBonDateEmis(_MetierDebit._MetierJourneeVente.GetEntVteDateVte());
                    bon.SetBonNoMonnaies(_MetierDebit._MetierJourneeVente.GetNoMonnaies());
                    _ModReg["metierbonemis"] = bon;
                }
                return GetMetierEmissionBon();
            }

            /// <summary>Une copie (annulation) n'émet ni ne reprend les bons de l'original : elle en refera.</summary>
            public void CloneBon()
            {
                _ModReg["metierbonemis"] = null;
            }

            /// <summary>Lie un bon à la ligne comme règlement.</summary>
            public void SetBon(MetierBon Bon, TypeRW TypeRW)
            {
                _ModReg["metierbonretour"] = Bon;
                _ModReg["no_bon"] = Bon.GetBonNoBon();
                _ModReg.GetTable(TTable.BONLIE).LienTClassTable(Bon._Bon, 0, TypeRW);
            }

            /// <summary>Pourcentage de la remise de la ligne sur le total des détails.</summary>
            public decimal GetP100Remise()
            {
                decimal total = _MetierDebit.GetTotalDetail();
                return total == 0 ? 0 : Math.Round(Rg * 100 / total, 2);
            }

            /// <summary>Montant de la ligne : celui donné, ou le reste à régler (dans la devise de la ligne pour une devise).</summary>
            public void SetMontant(decimal? Montant)
            {
                if (((int)ComportementReglement & 0x120) != 0)
                    SetDevise(Montant ?? MonMagVerDevise(GetMontant(null)));
                else
                    Rg = GetMontant(Montant);
            }

            /// <summary>Carte prépayée de la ligne, par son numéro, puis le montant.</summary>
            public void RechercheCPCarte(ContexteMetier ContexteMetier, long No_CP_Carte, decimal? Montant)
            {
                MetierCPCarte = MetierCPCarte.LoadFromCPCarte(ContexteMetier, No_CP_Carte);
                SetMontant(Montant);
            }

            /// <summary>Carte prépayée de la ligne, par son code, puis le montant.</summary>
            public void RechercheCPCarte(ContexteMetier ContexteMetier, string Code, decimal? Montant)
            {
                MetierCPCarte = MetierCPCarte.LoadFromCPCarte(ContexteMetier, Code);
                SetMontant(Montant);
            }

            /// <summary>Même ligne de règlement : même ligne modreg (GetModRegs en crée une par appel ; SansLui l'écarte ainsi).</summary>
            public override bool Equals(object obj) => obj is ModReg m && ReferenceEquals(m._ModReg, _ModReg);
            public override int GetHashCode() => _ModReg.GetHashCode();

            /// <summary>Valeur en devise arrondie à l'unité supérieure (option DeviseSup).</summary>
            decimal? _MontantSup(decimal? Valeur) => Valeur == null ? (decimal?)null : _MetierDebit._DeviceSup(Valeur.Value);
        }
    }
}

namespace evroBex
{
    public partial class MetierDebit
    {
        public partial class ModReg
        {
            /// <summary>Infos de cadeau de la ligne gardées en XML avec elle (comme pour DetVte).</summary>
            internal void CalculInfoVte()
            {
                if (InfoCadeaux != null)
                {
                    InfoVte infovte = new InfoVte();
                    infovte.InfoCadeaux = this.InfoCadeaux;
                    _ModReg["infovte"] = infovte.ToXml();
                }
                else
                    _ModReg["infovte"] = null;
            }
        }
    }
}
