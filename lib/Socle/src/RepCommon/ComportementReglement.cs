using System;

namespace RepCommon
{
    /// <summary>
    /// Behaviour of a payment mode (rev_reglement.flag): the type number sits in bits 19-26
    /// (Mask / Nummasque), the low bits are options. Discount types taken before payment have
    /// the PreReglement bit of the type number; Remise is that bit with the discount option.
    /// </summary>
    [Flags]
    public enum ComportementReglement
    {
        SignMoins = 0x1, Locked = 0x2, Modifiable = 0x4, ParamReg = 0x8, ModeDePaiementValide = 0x10,
        CarteJetonMulti = 0x80, Cooperative = 0x200, PreReglement = 128 << 19, Remise = 0x1000 | PreReglement,
        Mask = 0x7F80000, Nummasque = 0x7F80000,
        Comptant = 1 << 19, Client = 2 << 19, Carte = 3 << 19, Monnaies = 4 << 19, AutreRegle = 5 << 19,
        BonAvoir = 6 << 19, BonAvoirCon = 7 << 19, BonDavoir = 8 << 19, BonRemise = 9 << 19, BonAchat = 10 << 19,
        Boncadeau = 11 << 19, BonPreavoirDavoir = 12 << 19, BonValueDevoir = 13 << 19, CIbon = 14 << 19, CIbonP = 15 << 19,
        AvoirAutorise = 16 << 19, RemiseP = 17 << 19, BonCarte = 18 << 19, CarteAvoir = 19 << 19, ClientPositif = 20 << 19,
        DetaxeExtern = 21 << 19, ReglementAvoir = 22 << 19, RemiseCarte = 23 << 19, RemiseManuelle = 24 << 19,
        RemiseManuelleCooperative = 25 << 19, RemiseManuellePourcentage = 26 << 19, RemiseVariable = 27 << 19,
        TVA = 28 << 19, TOTAL_DETAIL = 29 << 19, REMBOURSEMENT = 30 << 19, REMISE_FID = 31 << 19, REMISE_RU = PreReglement | 32 << 19,
        TICKET_CREDIT_FIDELITE = 33 << 19, TICKET_CREDIT_UTILISATION_FIDELITE = 34 << 19, TICKET_PAY_CHEQUE = 35 << 19,
        TICKET_REMISE_MONTANT = PreReglement | 36 << 19, TICKET_REMISE_POURCENT = PreReglement | 37 << 19,
        MODE_REGLEMENT_CARTE_AVOIR = 38 << 19, MODE_REGLEMENT_CARTE_CADEAU = 39 << 19, MODE_REGLEMENT_CARTE_RECHARGEABLE = 40 << 19,
        MODE_REGLEMENT_FRAIS_CARTE = 41 << 19, MODE_REGLEMENT_REMISE_FIDELITE = 42 << 19,
        PIECE_SELECT_AVOIR = 43 << 19, PIECE_SELECT_VENTE = 44 << 19,
        Type_AVOIR_MINECO = 45 << 19, Type_AVOIR_MINECO_COMPENSABE = 46 << 19, Type_AVOIR_MINECO_NONUTILISABLE = 47 << 19,
        Type_AVOIR_MINECO_SUFF = 48 << 19, Type_BONREDUCTION = 49 << 19, Type_CHEQUE = 50 << 19, Type_CP_CARTE = 51 << 19,
        Type_CP_CARTE_VIRTUELLE = 52 << 19, Type_FIDELITE = PreReglement | 53 << 19, Type_PARRAINAGE = 54 << 19,
        bon = 0x2000, // a flag outside Mask: OR-ed with a voucher type (AddBonModReg)
    }
}
