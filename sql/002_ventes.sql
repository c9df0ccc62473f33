-- Sales (007 evroBex): sale days, sales with their lines, payments and VAT lines, and what they
-- read: stores, currencies, taxes, payment modes, sellers, articles and their codes, markdowns,
-- cards, vouchers and prepaid cards. Keys are bigint: the business objects read them as Int64.
-- Tables shared with other parts (magasin, modele, critmod, libtaille) carry their columns too.
CREATE TABLE IF NOT EXISTS rev_entite (no_rev_entite bigserial PRIMARY KEY, libelle varchar(100));
CREATE TABLE IF NOT EXISTS monnaies (no_monnaies bigserial PRIMARY KEY, libelle varchar(50) NOT NULL, parite numeric(18,6) NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS magasin (
  no_magasin bigserial PRIMARY KEY, libelle varchar(100) NOT NULL, code_magasin integer,
  quarantaine integer NOT NULL DEFAULT 0, no_rev_entite bigint, enpvht boolean NOT NULL DEFAULT false,
  pays varchar(2) NOT NULL DEFAULT 'FR', no_monnaies bigint, no_monnaies_sd bigint
);
CREATE TABLE IF NOT EXISTS taxe (
  no_groupe_taxe bigint PRIMARY KEY, libelle varchar(50), taxe1 numeric(8,4) NOT NULL,
  taxe1_1 numeric(8,4) NOT NULL DEFAULT 0, taxe1_2 numeric(8,4) NOT NULL DEFAULT 0, taxe2 numeric(8,4) NOT NULL DEFAULT 0, code_tva integer NOT NULL
);
CREATE TABLE IF NOT EXISTS rev_reglement (
  no_rev_reglement bigserial PRIMARY KEY, no_reglement bigint, type_reg varchar(10), libelle varchar(50),
  libellecourt varchar(10), libelledevise varchar(10), flag integer NOT NULL DEFAULT 0, no_monnaies bigint
);
CREATE TABLE IF NOT EXISTS reglement (
  no_reglement bigserial PRIMARY KEY, type_reg varchar(10) NOT NULL, libelle varchar(50),
  no_rev_reglement bigint, quarantaine integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS rev_user (no_rev_user bigserial PRIMARY KEY, code_user integer NOT NULL, nom varchar(50) NOT NULL DEFAULT '', prenom varchar(50) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS vendeur (no_vendeur bigserial PRIMARY KEY, code_vendeur integer NOT NULL, no_rev_user bigint, quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS profil (no_profil bigserial PRIMARY KEY, no_rev_user bigint);
CREATE TABLE IF NOT EXISTS parametre (nom varchar(50) PRIMARY KEY, valeur text);
CREATE TABLE IF NOT EXISTS maxtable (nomtable varchar(50) PRIMARY KEY, max_no_interne bigint);

CREATE TABLE IF NOT EXISTS sous_famille (no_sous_famille bigserial PRIMARY KEY, code_rfs varchar(20), libelle varchar(100), no_groupe_taxe bigint);
CREATE TABLE IF NOT EXISTS modele (
  no_modele bigserial PRIMARY KEY, code varchar(30), code_modele varchar(30), libelle varchar(100), no_sous_famille bigint,
  no_groupe_taxe bigint, ecotaxeht numeric(12,2), flag integer NOT NULL DEFAULT 1, no_marque bigint, unite integer NOT NULL DEFAULT 0, tailleenvente integer NOT NULL DEFAULT 1,
  no_categorie1 bigint, no_categorie2 bigint, no_categorie3 bigint, no_categorie4 bigint
);
-- Article levels (niveau1..4: "code|libellé"), categories and brands of the models.
CREATE TABLE IF NOT EXISTS niveau1 (no_niveau1 bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS niveau2 (no_niveau2 bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS niveau3 (no_niveau3 bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS niveau4 (no_niveau4 bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS categorie1 (no_categorie1 bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS categorie2 (no_categorie2 bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS categorie3 (no_categorie3 bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS categorie4 (no_categorie4 bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS marque (no_marque bigserial PRIMARY KEY, libelle varchar(100) NOT NULL DEFAULT '');
CREATE TABLE IF NOT EXISTS critmod (
  no_critmod bigserial PRIMARY KEY, no_modele bigint, no_collection bigint, code varchar(30), libelle varchar(100), no_grille_taille integer,
  t_dispo boolean NOT NULL DEFAULT false,
  no_niveau1 bigint, no_niveau2 bigint, no_niveau3 bigint, no_niveau4 bigint, no_sequencephoto bigint, quarantaine integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS libtaille (no_libtaille bigserial PRIMARY KEY, libelle varchar(20), no_grille_taille integer, ordre integer);
CREATE TABLE IF NOT EXISTS article (
  no_article bigserial PRIMARY KEY, no_critmod bigint, no_libtaille bigint, no_magasin bigint,
  pva numeric(12,2), pvaht numeric(12,2), stock integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS code (no_code bigserial PRIMARY KEY, code varchar(30) NOT NULL, type integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS critcode (no_critmod bigint, no_libtaille bigint, no_code bigint);
-- Markdowns of an article over a period: tarif (promo false) or promotion.
CREATE TABLE IF NOT EXISTS solde (no_solde bigserial PRIMARY KEY, no_article bigint NOT NULL, date_debut date NOT NULL, date_fin date NOT NULL, pvs numeric(12,2) NOT NULL, promo boolean NOT NULL DEFAULT false);

CREATE TABLE IF NOT EXISTS membre (
  no_membre bigserial PRIMARY KEY, cleext varchar(50), no_familleclient bigint, ident varchar(30), nom varchar(50), prenom varchar(50),
  adresse1 varchar(100), adresse2 varchar(100), adresse3 varchar(100), codepostal varchar(10), ville varchar(50), province varchar(50),
  pays varchar(50), tel1 varchar(20), tel2 varchar(20), mail1 varchar(100), okmail boolean NOT NULL DEFAULT false, sexe integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS carte (
  no_carte bigserial PRIMARY KEY, code varchar(30), no_membre bigint, no_typecarte bigint, quarantaine integer NOT NULL DEFAULT 0,
  date_fin date, date_validite date, n_article integer NOT NULL DEFAULT 0, n_passage integer NOT NULL DEFAULT 0, n_point integer NOT NULL DEFAULT 0,
  vente numeric(12,2) NOT NULL DEFAULT 0, montant_cadeaux numeric(12,2) NOT NULL DEFAULT 0, cptbonus integer NOT NULL DEFAULT 0,
  pointflottant integer NOT NULL DEFAULT 0, p_remise numeric(6,2) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS compteclient (no_compteclient bigserial PRIMARY KEY, no_membre bigint NOT NULL, date_mvt date NOT NULL, montant numeric(12,2) NOT NULL);
CREATE TABLE IF NOT EXISTS bon (
  no_bon bigserial PRIMARY KEY, no_code bigint, montant numeric(12,2), p100 numeric(6,2) NOT NULL DEFAULT 0, type_bon integer NOT NULL DEFAULT 0,
  flag integer NOT NULL DEFAULT 0, date_emis date, date_validite date, no_membre bigint, no_monnaies bigint, no_ligvte bigint,
  no_si_entcdecli bigint, libelle varchar(100), quarantaine integer NOT NULL DEFAULT 0, nretour integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS cp_param (no_cp_param bigserial PRIMARY KEY, no_critmod bigint, optioncp text);
CREATE TABLE IF NOT EXISTS cp_magasin (no_cp_param bigint NOT NULL, no_magasin bigint NOT NULL);
CREATE TABLE IF NOT EXISTS cp_carte (
  no_cp_carte bigserial PRIMARY KEY, code varchar(30), no_cp_param bigint, valeur numeric(12,2) NOT NULL DEFAULT 0, date_depart date, date_validite date,
  date_emit date, no_membre bigint, vendue boolean NOT NULL DEFAULT false, verrou boolean NOT NULL DEFAULT false, quarantaine integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS paramchauto (no_magasin bigint PRIMARY KEY, optionchauto text);

-- A sale day: one till of one store at one date.
CREATE TABLE IF NOT EXISTS entvte (
  no_entvte bigserial PRIMARY KEY, no_magasin bigint NOT NULL, caisse integer NOT NULL, date_vte date NOT NULL,
  ouverture timestamp DEFAULT now(), datecreate timestamp DEFAULT now(), findejournee boolean NOT NULL DEFAULT false,
  cloture boolean NOT NULL DEFAULT false, modeecole boolean NOT NULL DEFAULT false
);
-- A sale (ticket).
CREATE TABLE IF NOT EXISTS ligvte (
  no_ligvte bigserial PRIMARY KEY, no_entvte bigint, n_debit bigint, libelle varchar(50) DEFAULT '', message text, tag varchar(100), tagmeta varchar(100),
  flag integer NOT NULL DEFAULT 0, maj integer NOT NULL DEFAULT 0, ticket integer NOT NULL DEFAULT 0, exterieur boolean NOT NULL DEFAULT true,
  typevente integer NOT NULL DEFAULT 0, heure timestamp, heureutc timestamp, t_dateinsert timestamp DEFAULT now(), keytlr bigint,
  no_vendeur bigint, no_rev_user bigint, no_rev_entite bigint, no_rev_profil bigint, no_carte bigint, no_carte_compte bigint,
  n_article integer NOT NULL DEFAULT 0, n_passage integer NOT NULL DEFAULT 0, n_point integer NOT NULL DEFAULT 0, cptbonus integer NOT NULL DEFAULT 0,
  pointflottant integer NOT NULL DEFAULT 0, soldepoint integer NOT NULL DEFAULT 0, montant_cadeaux numeric(12,2) NOT NULL DEFAULT 0,
  vente numeric(12,2) NOT NULL DEFAULT 0, pvtht numeric(12,2), pvtttc numeric(12,2), ecotaxeht numeric(12,2), ecotaxettc numeric(12,2), n_ligne integer,
  annulation boolean NOT NULL DEFAULT false, no_ligvteann bigint, no_ligvtemodif bigint, modeecole boolean NOT NULL DEFAULT false,
  code_postal varchar(10), version varchar(30), signature text, grandtotal numeric(14,2)
);
CREATE TABLE IF NOT EXISTS detvte (
  no_detvte bigserial PRIMARY KEY, no_ligvte bigint NOT NULL, code_ligne integer, code varchar(30), no_article bigint, no_critmod bigint,
  no_sous_famille bigint, no_collection bigint, no_vendeur bigint, no_rev_user bigint, qt_vte integer NOT NULL DEFAULT 1,
  pv numeric(12,2) NOT NULL DEFAULT 0, pvuht numeric(12,2) NOT NULL DEFAULT 0, pvs numeric(12,2), pvt numeric(12,2) NOT NULL DEFAULT 0,
  pvtht numeric(12,2) NOT NULL DEFAULT 0, pvtttc numeric(12,2) NOT NULL DEFAULT 0, pvs_p numeric(12,2), pvs_a numeric(12,2),
  pvsauto numeric(12,2), issoldeauto boolean, pamp numeric(12,2), remise numeric(12,2) NOT NULL DEFAULT 0, remiseht numeric(12,2) NOT NULL DEFAULT 0,
  remiseartht numeric(12,2), remiseartttc numeric(12,2), remiseautoart numeric(12,2), remiseautoru numeric(12,2), remisere numeric(12,2),
  ecotaxeht numeric(12,2) NOT NULL DEFAULT 0, ecotaxettc numeric(12,2) NOT NULL DEFAULT 0, tva numeric(12,2),
  taxe1 numeric(8,4), taxe1_1 numeric(8,4), taxe1_2 numeric(8,4), taxe2 numeric(8,4), valeur_taxe1_1 numeric(12,2), valeur_taxe1_2 numeric(12,2), code_tva integer,
  statutvte integer NOT NULL DEFAULT 0, oldstatutvte integer, maj integer NOT NULL DEFAULT 0, quarantaine integer NOT NULL DEFAULT 0,
  pointcadeaux integer NOT NULL DEFAULT 0, qteres integer NOT NULL DEFAULT 0, defectueux boolean NOT NULL DEFAULT false, messagedefectueux varchar(100),
  flag integer NOT NULL DEFAULT 0, heure timestamp, infovte text, no_libelleproduit bigint
);
CREATE TABLE IF NOT EXISTS modreg (
  no_modreg bigserial PRIMARY KEY, no_ligvte bigint NOT NULL, no_reglement bigint, no_rev_reglement bigint, rg numeric(12,2) NOT NULL DEFAULT 0,
  rght numeric(12,2), valeurdevise numeric(12,2), taux numeric(18,6), transacid varchar(100), date_dif date, no_bon bigint, no_cp_carte bigint,
  no_si_entcdecli bigint, tagdetaxe varchar(100), tagvalide boolean, desactivation boolean, verroutpe boolean, quarantaine integer NOT NULL DEFAULT 0, infovte text
);
CREATE TABLE IF NOT EXISTS tvavte (
  no_tvavte bigserial PRIMARY KEY, no_ligvte bigint NOT NULL, code_ligne integer, code_tva integer, taxe1 numeric(8,4),
  tva numeric(12,2) NOT NULL DEFAULT 0, pvtttc numeric(12,2) NOT NULL DEFAULT 0, pvtht numeric(12,2) NOT NULL DEFAULT 0,
  remisettc numeric(12,2) NOT NULL DEFAULT 0, remiseht numeric(12,2) NOT NULL DEFAULT 0, remiseartttc numeric(12,2) NOT NULL DEFAULT 0,
  remiseartht numeric(12,2) NOT NULL DEFAULT 0, ecotaxeht numeric(12,2) NOT NULL DEFAULT 0, ecotaxettc numeric(12,2) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS lienmodregdetvte (no_lienmodregdetvte bigserial PRIMARY KEY, no_modreg bigint, no_detvte bigint);
CREATE TABLE IF NOT EXISTS ligvtelien (no_ligvtelien bigserial PRIMARY KEY, no_ligvte bigint);
CREATE TABLE IF NOT EXISTS si_entcdecli (no_si_entcdecli bigserial PRIMARY KEY, etat integer NOT NULL DEFAULT 0, no_ligvte bigint, date_annulation timestamp);
CREATE TABLE IF NOT EXISTS si_detcdecli (no_si_detcdecli bigserial PRIMARY KEY, no_si_entcdecli bigint, qte_annul integer);
CREATE TABLE IF NOT EXISTS si_lienvte (no_si_lienvte bigserial PRIMARY KEY, no_ligvte bigint, no_si_entcdecli bigint);
CREATE TABLE IF NOT EXISTS libelleproduit (no_libelleproduit bigserial PRIMARY KEY, libelle text, unite integer, tailleenvente integer);
CREATE TABLE IF NOT EXISTS ts_suivis (no_ts_suivis bigserial PRIMARY KEY, no_detvte bigint, quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS cartepointflottant (no_cartepointflottant bigserial PRIMARY KEY, no_carte bigint, no_ligvte bigint, point integer, datecreation date, quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS facture (no_facture bigserial PRIMARY KEY, no_ligvte bigint, no_lastfacture bigint, annulation boolean NOT NULL DEFAULT false);

-- Markdown price of an article at a date, tarif and/or promotion (0: none).
CREATE OR REPLACE FUNCTION returnsolde(p_article bigint, p_date date, p_tarif boolean, p_promo boolean, p_full boolean, p_actif boolean, p_code text)
RETURNS numeric LANGUAGE sql STABLE AS $$
  SELECT COALESCE((SELECT min(pvs) FROM solde WHERE no_article = p_article AND p_date BETWEEN date_debut AND date_fin
    AND ((p_tarif AND NOT promo) OR (p_promo AND promo))), 0)
$$;
-- Markdown of the next period after the date (price a return is taken back at).
CREATE OR REPLACE FUNCTION returnprochainsolde(p_article bigint, p_date date, p_tarif boolean, p_promo boolean, p_full boolean, p_actif boolean)
RETURNS numeric LANGUAGE sql STABLE AS $$
  SELECT COALESCE((SELECT pvs FROM solde WHERE no_article = p_article AND date_debut > p_date
    AND ((p_tarif AND NOT promo) OR (p_promo AND promo)) ORDER BY date_debut LIMIT 1), 0)
$$;
-- Markdown of the last period ended before the date.
CREATE OR REPLACE FUNCTION returnanciensolde(p_article bigint, p_date date, p_tarif boolean, p_promo boolean, p_full boolean, p_actif boolean)
RETURNS numeric LANGUAGE sql STABLE AS $$
  SELECT COALESCE((SELECT pvs FROM solde WHERE no_article = p_article AND date_fin < p_date
    AND ((p_tarif AND NOT promo) OR (p_promo AND promo)) ORDER BY date_fin DESC LIMIT 1), 0)
$$;

-- Promotions (PromoNF525): groups of units valid over a lot plan's dates in its stores.
CREATE TABLE IF NOT EXISTS lotplan (no_lotplan bigserial PRIMARY KEY, libelle varchar(100), datedebut date, datefin date);
CREATE TABLE IF NOT EXISTS lotplanmagasin (no_lotplan bigint NOT NULL, no_magasin bigint NOT NULL);
CREATE TABLE IF NOT EXISTS promogroup (
  no_promogroup varchar(30) PRIMARY KEY, no_lotplan bigint, libelle varchar(100) NOT NULL DEFAULT '', pourcentage numeric(6,2) NOT NULL DEFAULT 0,
  vterfs boolean NOT NULL DEFAULT false, solde boolean NOT NULL DEFAULT false, isnonlimite boolean NOT NULL DEFAULT false, isfixe boolean NOT NULL DEFAULT false,
  pvfixe numeric(12,2) NOT NULL DEFAULT 0, isdernier boolean NOT NULL DEFAULT false, isroundeuro boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS promounite (no_promounite varchar(30) PRIMARY KEY, no_promogroup varchar(30) NOT NULL, qte integer NOT NULL DEFAULT 1, filtrexml text NOT NULL DEFAULT '');
