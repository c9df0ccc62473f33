-- Reservations, quotes and customer orders (006 ModifReservation, ResaCheckList), the articles
-- they are made of, their stock movements, and the prepaid cards (006 AddInfoCarteNF525).
ALTER TABLE magasin ADD COLUMN IF NOT EXISTS code_magasin integer NOT NULL DEFAULT 0;
ALTER TABLE magasin ADD COLUMN IF NOT EXISTS no_pays integer NOT NULL DEFAULT 1;
ALTER TABLE magasin ADD COLUMN IF NOT EXISTS no_monnaies integer NOT NULL DEFAULT 1;
CREATE TABLE IF NOT EXISTS monnaies (no_monnaies integer PRIMARY KEY, code varchar(3) NOT NULL, symbole varchar(5) NOT NULL);
CREATE TABLE IF NOT EXISTS categorie1 (no_categorie1 integer PRIMARY KEY, libelle varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS categorie2 (no_categorie2 integer PRIMARY KEY, libelle varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS categorie3 (no_categorie3 integer PRIMARY KEY, libelle varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS categorie4 (no_categorie4 integer PRIMARY KEY, libelle varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS niveau1 (no_niveau1 integer PRIMARY KEY, libelle varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS niveau2 (no_niveau2 integer PRIMARY KEY, libelle varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS niveau3 (no_niveau3 integer PRIMARY KEY, libelle varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS niveau4 (no_niveau4 integer PRIMARY KEY, libelle varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS marque (no_marque integer PRIMARY KEY, nom varchar(100) NOT NULL);
CREATE TABLE IF NOT EXISTS sous_famille (no_sous_famille integer PRIMARY KEY, code_rfs varchar(20) NOT NULL, libelle varchar(100) NOT NULL);
-- Products (modele), their variants (critmod), sizes (libtaille) and collections are those of 004;
-- reservations also read the product's classification, units and sizes of sale/purchase.
ALTER TABLE modele ADD COLUMN IF NOT EXISTS code_modele varchar(30) NOT NULL DEFAULT '';
ALTER TABLE modele ADD COLUMN IF NOT EXISTS no_categorie1 integer, ADD COLUMN IF NOT EXISTS no_categorie2 integer,
  ADD COLUMN IF NOT EXISTS no_categorie3 integer, ADD COLUMN IF NOT EXISTS no_categorie4 integer,
  ADD COLUMN IF NOT EXISTS no_marque integer, ADD COLUMN IF NOT EXISTS no_sous_famille integer,
  ADD COLUMN IF NOT EXISTS no_groupe_taxe integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS unite integer NOT NULL DEFAULT 0,
  ADD COLUMN IF NOT EXISTS tailleenvente integer NOT NULL DEFAULT 1, ADD COLUMN IF NOT EXISTS tailleenachat integer NOT NULL DEFAULT 1,
  ADD COLUMN IF NOT EXISTS coderef integer;
ALTER TABLE critmod ADD COLUMN IF NOT EXISTS no_niveau1 integer, ADD COLUMN IF NOT EXISTS no_niveau2 integer,
  ADD COLUMN IF NOT EXISTS no_niveau3 integer, ADD COLUMN IF NOT EXISTS no_niveau4 integer,
  ADD COLUMN IF NOT EXISTS pm boolean NOT NULL DEFAULT false, ADD COLUMN IF NOT EXISTS coderef integer;
CREATE TABLE IF NOT EXISTS article (
  no_article serial PRIMARY KEY, no_critmod integer NOT NULL, no_libtaille integer NOT NULL, no_magasin integer NOT NULL,
  pva numeric(12,4) NOT NULL DEFAULT 0, stock integer NOT NULL DEFAULT 0, qrev integer NOT NULL DEFAULT 0,
  UNIQUE (no_critmod, no_libtaille, no_magasin)
);
CREATE TABLE IF NOT EXISTS code (no_code serial PRIMARY KEY, code varchar(40) NOT NULL);
CREATE TABLE IF NOT EXISTS critcode (no_code integer NOT NULL, no_critmod integer NOT NULL, no_libtaille integer NOT NULL);
CREATE TABLE IF NOT EXISTS taxe (no_taxe integer PRIMARY KEY, no_groupe_taxe integer NOT NULL, no_pays integer NOT NULL, ordre integer NOT NULL);
CREATE TABLE IF NOT EXISTS tauxtaxe (no_taxe integer NOT NULL, taux numeric(8,4) NOT NULL, date_debut date NOT NULL, date_fin date NOT NULL);
-- Sale (solde) and promotion prices of an article over a period.
CREATE TABLE IF NOT EXISTS prixperiode (
  no_article integer NOT NULL, promotion boolean NOT NULL, pv numeric(12,4) NOT NULL, date_debut date NOT NULL, date_fin date NOT NULL
);
-- Price of the article on the date: the sale price (Solde) or the promotion price (Promo), 0 when none applies.
CREATE OR REPLACE FUNCTION returnsolde(integer, date, boolean, boolean, boolean, boolean, text) RETURNS numeric AS $$
  SELECT COALESCE((SELECT pv FROM prixperiode WHERE no_article = $1 AND date_debut <= $2 AND date_fin > $2
    AND ((promotion AND $4) OR (NOT promotion AND $3)) ORDER BY date_debut DESC LIMIT 1), 0)
$$ LANGUAGE sql STABLE;
CREATE TABLE IF NOT EXISTS familleclient (no_familleclient serial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '', no_adresses integer);
CREATE TABLE IF NOT EXISTS membre (
  no_membre serial PRIMARY KEY, nom varchar(100) NOT NULL, prenom varchar(100) NOT NULL DEFAULT '',
  telephone varchar(30) NOT NULL DEFAULT '', no_familleclient integer
);
-- Customer order head (type: TypeCdeClient) and its product lines and size details.
CREATE TABLE IF NOT EXISTS si_entcdecli (
  no_si_entcdecli serial PRIMARY KEY, type integer NOT NULL, no_magasin integer NOT NULL, no_membre integer NOT NULL,
  no_adresses integer, date_cde timestamp NOT NULL, texte text NOT NULL DEFAULT '', date_annulation date,
  no_profil integer, valide boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS si_ligcdecli (
  no_si_ligcdecli serial PRIMARY KEY, no_si_entcdecli integer NOT NULL REFERENCES si_entcdecli ON DELETE CASCADE, no_critmod integer NOT NULL
);
CREATE TABLE IF NOT EXISTS si_detcdecli (
  no_si_detcdecli serial PRIMARY KEY, no_si_ligcdecli integer NOT NULL REFERENCES si_ligcdecli ON DELETE CASCADE,
  no_libtaille integer NOT NULL, qte_cde integer NOT NULL, qte_annul integer NOT NULL DEFAULT 0, qte_livree integer NOT NULL DEFAULT 0,
  pvuttc numeric(12,4) NOT NULL, pvuttc_normal numeric(12,4) NOT NULL, taxe1 numeric(8,4) NOT NULL DEFAULT 1, taxe2 numeric(8,4) NOT NULL DEFAULT 1,
  date_pre date, etat integer NOT NULL DEFAULT 0
);
-- Stock movements: head (flag_type: TypeMvt) and its article quantities; a closed movement has moved the stock.
CREATE TABLE IF NOT EXISTS mvt_ent (
  no_mvt_ent serial PRIMARY KEY, no_magasin integer NOT NULL, date_ent timestamp NOT NULL, flag_type integer NOT NULL,
  libelle varchar(100) NOT NULL DEFAULT '', cloture boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS mvt_det (
  no_mvt_det serial PRIMARY KEY, no_mvt_ent integer NOT NULL REFERENCES mvt_ent ON DELETE CASCADE,
  no_article integer NOT NULL, no_critmod integer NOT NULL, no_libtaille integer NOT NULL, qte integer NOT NULL
);
-- Prepaid cards.
CREATE TABLE IF NOT EXISTS cp_carte (
  no_cp_carte serial PRIMARY KEY, code varchar(40) NOT NULL DEFAULT '', pw varchar(40) NOT NULL DEFAULT '',
  date_depart date NOT NULL, date_fin date, valeur numeric(12,2) NOT NULL DEFAULT 0, no_membre integer
);
