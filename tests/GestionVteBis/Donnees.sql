-- Test data of tests/GestionVteBis: two stores, two products (TS100 in S/M/L, PA200 in M), their codes (one with leading zeros), a client, two prepaid cards (one active, one ended).
INSERT INTO magasin (no_magasin, libelle, code_magasin, no_monnaies) VALUES (1, 'Paris', 1, 1), (2, 'Lyon', 5, 1);
INSERT INTO monnaies (no_monnaies, libelle, code, symbole) VALUES (1, 'Euro', 'EUR', '€');
INSERT INTO libtaille (no_libtaille, no_grille_taille, ordre, libelle) VALUES (1, 1, 1, 'S'), (2, 1, 2, 'M'), (3, 1, 3, 'L');
INSERT INTO niveau1 VALUES (1, 'Rouge'), (2, 'Beige');
INSERT INTO niveau2 VALUES (1, 'Coton');
INSERT INTO categorie1 VALUES (1, 'Homme'); INSERT INTO categorie2 VALUES (1, 'Hauts'), (2, 'Bas');
INSERT INTO categorie3 VALUES (1, 'Ville'); INSERT INTO categorie4 VALUES (1, 'Basiques');
INSERT INTO marque (no_marque, nom) VALUES (1, 'Marcel'); INSERT INTO sous_famille VALUES (1, 'TS', 'Tee-shirts'), (2, 'PA', 'Pantalons');
INSERT INTO collection VALUES (1, 'Été 2027');
INSERT INTO modele (no_modele, code, code_modele, libelle, no_categorie1, no_categorie2, no_categorie3, no_categorie4, no_marque, no_sous_famille)
  VALUES (1, 'TS100', 'TS100', 'Tee-shirt col rond', 1, 1, 1, 1, 1, 1), (2, 'PA200', 'PA200', 'Pantalon toile', 1, 2, 1, 1, 1, 2);
INSERT INTO critmod (no_critmod, no_modele, code, libelle, no_grille_taille, no_collection, no_niveau1, no_niveau2) VALUES (10, 1, 'TS100R', 'Rouge', 1, 1, 1, 1), (20, 2, 'PA200B', 'Beige', 1, 1, 2, 1);
INSERT INTO article (no_critmod, no_libtaille, no_magasin, pva, stock) VALUES
  (10, 1, 1, 19.90, 5), (10, 2, 1, 19.90, 5), (10, 3, 1, 19.90, 5), (20, 2, 1, 49.90, 1), (10, 2, 2, 19.90, 8);
INSERT INTO code (no_code, code) VALUES (1, '3012345678902'), (2, '0012345678905'), (3, '3012345678919'), (4, '3012345678926');
INSERT INTO critcode (no_code, no_critmod, no_libtaille) VALUES (1, 10, 1), (2, 10, 2), (3, 10, 3), (4, 20, 2);
INSERT INTO taxe (no_taxe, no_groupe_taxe, no_pays, ordre, taxe1, code_tva) VALUES (1, 1, 1, 1, 20, 1);
INSERT INTO tauxtaxe VALUES (1, 0.20, '2000-01-01', '2100-01-01');
INSERT INTO solde (no_article, promo, pvs, date_debut, date_fin) SELECT no_article, false, 14.90, '2000-01-01', '2100-01-01' FROM article WHERE no_critmod = 10 AND no_libtaille = 3;
INSERT INTO familleclient (no_familleclient, libelle, no_adresses) VALUES (1, 'Particuliers', 7);
INSERT INTO membre (no_membre, nom, prenom, telephone, no_familleclient) VALUES (1, 'Dupont', 'Marie', '0102030405', 1);
SELECT setval('membre_no_membre_seq', 1);
INSERT INTO cp_carte (code, date_depart, date_validite, valeur) VALUES ('3760000000017', current_date - 10, NULL, 50), ('3760000000024', current_date - 400, current_date - 30, 0);
