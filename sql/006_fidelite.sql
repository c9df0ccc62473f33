-- Loyalty, vouchers, prepaid cards, cancellations and promotions (007 evroBex, E3 E4 E5).
-- E3: a cancellation copy and the sale it cancels; a return's links to the lines it takes back.
ALTER TABLE ligvte ADD COLUMN IF NOT EXISTS autoannulation boolean NOT NULL DEFAULT false;
ALTER TABLE ligvte ADD COLUMN IF NOT EXISTS autoannule_no_ligvte bigint;
ALTER TABLE ligvtelien ADD COLUMN IF NOT EXISTS no_detvte bigint;
ALTER TABLE detvte ADD COLUMN IF NOT EXISTS ligvtelien bigint;
-- E4: a prepaid card's value follows the payment lines that name it: spending (rg > 0) takes
-- from it, topping up (rg < 0) adds to it, a cancellation copy (rg negated) gives it back.
CREATE OR REPLACE FUNCTION modreg_cp_carte() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
  IF TG_OP = 'UPDATE' AND OLD.no_cp_carte IS NOT NULL THEN
    UPDATE cp_carte SET valeur = valeur + OLD.rg WHERE no_cp_carte = OLD.no_cp_carte;
  END IF;
  IF NEW.no_cp_carte IS NOT NULL THEN
    UPDATE cp_carte SET valeur = valeur - NEW.rg WHERE no_cp_carte = NEW.no_cp_carte;
  END IF;
  RETURN NEW;
END $$;
DROP TRIGGER IF EXISTS modreg_cp_carte ON modreg;
CREATE TRIGGER modreg_cp_carte AFTER INSERT OR UPDATE OF no_cp_carte, rg ON modreg FOR EACH ROW EXECUTE FUNCTION modreg_cp_carte();
