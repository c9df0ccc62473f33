-- Loyalty, vouchers, prepaid cards, cancellations and promotions (007 evroBex, E3 E4 E5).
-- E3: a cancellation copy and the sale it cancels; a return's links to the lines it takes back.
ALTER TABLE ligvte ADD COLUMN IF NOT EXISTS autoannulation boolean NOT NULL DEFAULT false;
ALTER TABLE ligvte ADD COLUMN IF NOT EXISTS autoannule_no_ligvte bigint;
ALTER TABLE ligvtelien ADD COLUMN IF NOT EXISTS no_detvte bigint;
ALTER TABLE detvte ADD COLUMN IF NOT EXISTS ligvtelien bigint;
