-- Supplier orders shown by the stock card's "Commandes" tab (002 Commande) on the products (modele),
-- variants (critmod), size grids (libtaille) and stores (magasin) of 002: availability per size (dispo),
-- collections, order headers (entcde), lines (ligcde) and quantities per size (detcde).
ALTER TABLE magasin ADD COLUMN IF NOT EXISTS devise varchar(3) NOT NULL DEFAULT 'EUR';
CREATE TABLE IF NOT EXISTS collection (
  no_collection serial PRIMARY KEY,
  libelle varchar(100) NOT NULL
);
CREATE TABLE IF NOT EXISTS dispo (
  no_critmod integer NOT NULL REFERENCES critmod,
  no_libtaille integer NOT NULL REFERENCES libtaille,
  dispo integer NOT NULL DEFAULT 0,
  dispopack integer NOT NULL DEFAULT 0,
  date_dispo date,
  date_dispopack date,
  date_mep date,
  vractaille boolean NOT NULL DEFAULT false,
  PRIMARY KEY (no_critmod, no_libtaille)
);
CREATE TABLE IF NOT EXISTS entcde (
  no_entcde serial PRIMARY KEY,
  code_ent integer NOT NULL,
  no_magasin integer NOT NULL,
  flag_type integer NOT NULL DEFAULT 0,
  date_ent date NOT NULL DEFAULT current_date,
  maj integer NOT NULL DEFAULT 0,
  annulation boolean NOT NULL DEFAULT false,
  action boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS ligcde (
  no_ligcde serial PRIMARY KEY,
  no_entcde integer NOT NULL REFERENCES entcde ON DELETE CASCADE,
  code_ligne integer NOT NULL,
  no_critmod integer NOT NULL REFERENCES critmod,
  date_liv date
);
CREATE TABLE IF NOT EXISTS detcde (
  no_ligcde integer NOT NULL REFERENCES ligcde ON DELETE CASCADE,
  no_libtaille integer NOT NULL REFERENCES libtaille,
  qt_cde integer NOT NULL DEFAULT 0,
  qt_liv integer NOT NULL DEFAULT 0,
  qt_ann integer NOT NULL DEFAULT 0,
  metriqueqte integer NOT NULL DEFAULT 1,
  pa numeric(12,2) NOT NULL DEFAULT 0,
  PRIMARY KEY (no_ligcde, no_libtaille)
);
