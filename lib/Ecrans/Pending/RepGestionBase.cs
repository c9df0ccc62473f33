// TEMPORARY (until lib/Gestion lands on main): the screens import RepGestionBase; its types come
// with lib/Gestion. Quarantine state of a record, as selectors and filters read it.
namespace RepGestionBase
{
    public enum TypeQuarantaine { Aucune, Activer, Inf1Semaine }
}
