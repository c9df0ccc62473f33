-- Reservations, quotes and customer orders (006 ModifReservation, ResaCheckList), the articles
-- they are made of, their stock movements, and the prepaid cards (006 AddInfoCarteNF525):
-- what 002..004 do not hold already.
ALTER TABLE magasin ADD COLUMN IF NOT EXISTS no_pays integer NOT NULL DEFAULT 1;
ALTER TABLE monnaies ADD COLUMN IF NOT EXISTS code varchar(3) NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS symbole varchar(5) NOT NULL DEFAULT '';
ALTER TABLE marque ADD COLUMN IF NOT EXISTS nom varchar(100) NOT NULL DEFAULT '';
-- Products (modele), their variants (critmod) and sizes (libtaille) are those of 002, collections of 004;
-- reservations also read the product's size of purchase and reference codes.
ALTER TABLE modele ADD COLUMN IF NOT EXISTS tailleenachat integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS coderef integer;
ALTER TABLE critmod ADD COLUMN IF NOT EXISTS pm boolean NOT NULL DEFAULT false, ADD COLUMN IF NOT EXISTS coderef integer;
-- Units of an article held by customer reservations.
ALTER TABLE article ADD COLUMN IF NOT EXISTS qrev integer NOT NULL DEFAULT 0;
-- A tax of a group in a country (ordre 1: first tax, 10: second), its rates over periods.
ALTER TABLE taxe ADD COLUMN IF NOT EXISTS no_taxe integer, ADD COLUMN IF NOT EXISTS no_pays integer NOT NULL DEFAULT 1,
  ADD COLUMN IF NOT EXISTS ordre integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS tauxtaxe (no_taxe integer NOT NULL, taux numeric(8,4) NOT NULL, date_debut date NOT NULL, date_fin date NOT NULL);
CREATE TABLE IF NOT EXISTS familleclient (no_familleclient serial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '', no_adresses integer);
ALTER TABLE membre ADD COLUMN IF NOT EXISTS telephone varchar(30) NOT NULL DEFAULT '';
-- Customer order head (type: TypeCdeClient) and its product lines and size details.
ALTER TABLE si_entcdecli ADD COLUMN IF NOT EXISTS type integer, ADD COLUMN IF NOT EXISTS no_magasin integer,
  ADD COLUMN IF NOT EXISTS no_membre integer, ADD COLUMN IF NOT EXISTS no_adresses integer, ADD COLUMN IF NOT EXISTS date_cde timestamp,
  ADD COLUMN IF NOT EXISTS texte text NOT NULL DEFAULT '', ADD COLUMN IF NOT EXISTS no_profil integer,
  ADD COLUMN IF NOT EXISTS valide boolean NOT NULL DEFAULT false;
CREATE TABLE IF NOT EXISTS si_ligcdecli (
  no_si_ligcdecli serial PRIMARY KEY, no_si_entcdecli bigint NOT NULL REFERENCES si_entcdecli ON DELETE CASCADE, no_critmod integer NOT NULL
);
ALTER TABLE si_detcdecli ADD COLUMN IF NOT EXISTS no_si_ligcdecli integer REFERENCES si_ligcdecli ON DELETE CASCADE,
  ADD COLUMN IF NOT EXISTS no_libtaille integer, ADD COLUMN IF NOT EXISTS qte_cde integer,
  ADD COLUMN IF NOT EXISTS qte_livree integer NOT NULL DEFAULT 0, ADD COLUMN IF NOT EXISTS pvuttc numeric(12,4),
  ADD COLUMN IF NOT EXISTS pvuttc_normal numeric(12,4), ADD COLUMN IF NOT EXISTS taxe1 numeric(8,4) NOT NULL DEFAULT 1,
  ADD COLUMN IF NOT EXISTS taxe2 numeric(8,4) NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS date_pre date,
  ADD COLUMN IF NOT EXISTS etat integer NOT NULL DEFAULT 0;
-- Stock movements: head (flag_type: TypeMvt) and its article quantities; a closed movement has moved the stock.
CREATE TABLE IF NOT EXISTS mvt_ent (
  no_mvt_ent serial PRIMARY KEY, no_magasin integer NOT NULL, date_ent timestamp NOT NULL, flag_type integer NOT NULL,
  libelle varchar(100) NOT NULL DEFAULT '', cloture boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS mvt_det (
  no_mvt_det serial PRIMARY KEY, no_mvt_ent integer NOT NULL REFERENCES mvt_ent ON DELETE CASCADE,
  no_article integer NOT NULL, no_critmod integer NOT NULL, no_libtaille integer NOT NULL, qte integer NOT NULL
);
-- Password of a prepaid card.
ALTER TABLE cp_carte ADD COLUMN IF NOT EXISTS pw varchar(40) NOT NULL DEFAULT '';
