/*
 * Writes NF525 audit events as INFO lines of a ULog, each text prefixed by "NF525" and the event's
 * number. The internal constructor ties each instance to one ULog, as ULog.NF525 does.
 */
namespace logger
{
    /// <summary>Journal d'audit NF525 : chaque événement est une ligne du journal.</summary>
    public class LogNF525
    {
        readonly ULog _Log;
        internal LogNF525(ULog Log) { _Log = Log; }
        void Audit(int Code, string Texte) => _Log.Info("NF525 {0} {1}", Code, Texte);
        public void Audit50_CloturePeriode(string Texte) => Audit(50, Texte);
        public void Audit60_ClotureExercice(string Texte) => Audit(60, Texte);
        public void Audit190_AnnulationComptableTicket(string Texte) => Audit(190, Texte);
        /// <summary>
        /// Ancien is appended after a space, so ("Taux", "5") logs "NF525 270 Taux 5".
        /// </summary>
        public void Audit270_ModificationParametre(string Texte, string Ancien = null) => Audit(270, Texte + (Ancien == null ? "" : " " + Ancien));
        public void Audit320_Abandonvente(string Texte, object Donnees) => Audit(320, Texte);
        public void Audit330_InitialisationPeriode(string Texte) => Audit(330, Texte);
        public void AuditFonctionEditeur(FonctionEditeurAuditNF525 Fonction, string Texte) => Audit(90, Fonction + " " + Texte);
    }
}
