-- Customer card types (001 ParamTypeCarteModif): the card type, its stores (magasin, 002) and gift
-- selectors, with the print layouts they are chosen from.
CREATE TABLE IF NOT EXISTS customreport (
  uid varchar(64) PRIMARY KEY,
  libelle varchar(100) NOT NULL
);
CREATE TABLE IF NOT EXISTS typecarte (
  no_typecarte serial PRIMARY KEY,
  libelle varchar(100) NOT NULL,
  action_carte integer NOT NULL,
  formatdef_uid varchar(64) NOT NULL DEFAULT '',
  options text NOT NULL
);
CREATE TABLE IF NOT EXISTS typecarte_magasin (
  no_typecarte integer NOT NULL REFERENCES typecarte ON DELETE CASCADE,
  no_magasin bigint NOT NULL,
  PRIMARY KEY (no_typecarte, no_magasin)
);
CREATE TABLE IF NOT EXISTS typecarte_selecteur (
  no_typecarte integer NOT NULL REFERENCES typecarte ON DELETE CASCADE,
  rang integer NOT NULL,
  type integer NOT NULL,
  donnee numeric(12,2) NOT NULL,
  paramselecteur text NOT NULL,
  PRIMARY KEY (no_typecarte, rang)
);
