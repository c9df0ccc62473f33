-- NF525 closings of the sales (evroBex MetierGrandTotalPeriode): monthly and fiscal-year grand totals,
-- the ticket and daily grand totals its audit export reads, and the fiscal year's end (societe).
-- Keys of these tables and of entvte carry the site's NUR in their low 14 bits (key & 16383 = NUR);
-- this site is NUR 1, the number the replication service hands out.
ALTER TABLE entvte ALTER COLUMN no_entvte SET DEFAULT (nextval('entvte_no_entvte_seq') << 14) | 1;
CREATE TABLE IF NOT EXISTS societe (no_societe bigserial PRIMARY KEY, date_exercice date, quarantaine integer NOT NULL DEFAULT 0);
CREATE SEQUENCE IF NOT EXISTS grandtotal_seq;
CREATE TABLE IF NOT EXISTS grandtotalperiode (
  no_grandtotalperiode bigint PRIMARY KEY DEFAULT (nextval('grandtotal_seq') << 14) | 1, code_grandtotalperiode text NOT NULL UNIQUE,
  montantpartaux text NOT NULL DEFAULT '', gt numeric(18,2) NOT NULL DEFAULT 0, gtp numeric(18,2) NOT NULL DEFAULT 0, gtr numeric(18,2) NOT NULL DEFAULT 0,
  montantpartaux_dv text NOT NULL DEFAULT '', gt_dv numeric(18,2) NOT NULL DEFAULT 0, gtp_dv numeric(18,2) NOT NULL DEFAULT 0, gtr_dv numeric(18,2) NOT NULL DEFAULT 0,
  heurecloture timestamp, version integer NOT NULL DEFAULT 8, signature text, terminer boolean
);
CREATE TABLE IF NOT EXISTS grandtotalperiodeexercice (
  no_grandtotalperiodeexercice bigint PRIMARY KEY DEFAULT (nextval('grandtotal_seq') << 14) | 1, code_grandtotalperiodeexercice text NOT NULL UNIQUE,
  montantpartaux text NOT NULL DEFAULT '', gt numeric(18,2) NOT NULL DEFAULT 0, gtp numeric(18,2) NOT NULL DEFAULT 0, gtr numeric(18,2) NOT NULL DEFAULT 0,
  montantpartaux_dv text NOT NULL DEFAULT '', gt_dv numeric(18,2) NOT NULL DEFAULT 0, gtp_dv numeric(18,2) NOT NULL DEFAULT 0, gtr_dv numeric(18,2) NOT NULL DEFAULT 0,
  heurecloture timestamp, version integer NOT NULL DEFAULT 8, signature text, terminer boolean
);
CREATE TABLE IF NOT EXISTS grandticket (
  no_grandticket bigint PRIMARY KEY DEFAULT (nextval('grandtotal_seq') << 14) | 1, no_ligvte bigint NOT NULL, montantpartaux text NOT NULL DEFAULT '',
  gt numeric(18,2) NOT NULL DEFAULT 0, gtr numeric(18,2) NOT NULL DEFAULT 0, gtp numeric(18,2) NOT NULL DEFAULT 0, heurecloture timestamp NOT NULL DEFAULT now(), signature text NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS grandtotal (
  no_grandtotal bigint PRIMARY KEY DEFAULT (nextval('grandtotal_seq') << 14) | 1, code_grandtotal text NOT NULL, montantpartaux text NOT NULL DEFAULT '',
  gt numeric(18,2) NOT NULL DEFAULT 0, gtr numeric(18,2) NOT NULL DEFAULT 0, gtp numeric(18,2) NOT NULL DEFAULT 0, heurecloture timestamp NOT NULL DEFAULT now(), signature text NOT NULL DEFAULT ''
);
-- The closing codes (yyyyMM + NUR) are text, also compared to the code written as a number (code = 2026011).
CREATE OR REPLACE FUNCTION nf525_code_egal(text, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = $2::text';
DO $$ BEGIN
  IF NOT EXISTS (SELECT 1 FROM pg_operator WHERE oprname = '=' AND oprleft = 'text'::regtype AND oprright = 'integer'::regtype) THEN
    CREATE OPERATOR = (LEFTARG = text, RIGHTARG = integer, FUNCTION = nf525_code_egal);
  END IF;
END $$;
-- Tickets exchanged with the central site (Ticket.Export / Ticket.Importation).
CREATE TABLE IF NOT EXISTS classification (no_classification bigserial PRIMARY KEY, t_coderef varchar(50), libelle varchar(100));
CREATE TABLE IF NOT EXISTS cachemembre (no_cachemembre bigserial PRIMARY KEY, no_membre bigint NOT NULL, prefix varchar(30) NOT NULL DEFAULT '', cle varchar(100) NOT NULL);
-- A line without a classification of its own is in classification 0, whose reference is empty.
INSERT INTO classification (no_classification, t_coderef, libelle) VALUES (0, '', 'Sans classification') ON CONFLICT DO NOTHING;
ALTER TABLE detvte ADD COLUMN IF NOT EXISTS no_classification bigint NOT NULL DEFAULT 0;
ALTER TABLE modreg ADD COLUMN IF NOT EXISTS no_monnaies bigint;
ALTER TABLE monnaies ADD COLUMN IF NOT EXISTS nom varchar(50);
ALTER TABLE carte ADD COLUMN IF NOT EXISTS t_lastmodif timestamp DEFAULT now();
CREATE OR REPLACE AGGREGATE array_accum (anycompatible) (sfunc = array_append, stype = anycompatiblearray, initcond = '{}');
