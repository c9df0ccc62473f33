-- Service de réplication : file des travaux déposés par les postes (ENQUEUE) et exécutés par le service.
CREATE TABLE IF NOT EXISTS rep_file_travaux (
    id          serial PRIMARY KEY,
    libelle     text NOT NULL DEFAULT '',
    utilisateur text NOT NULL DEFAULT '',
    travail     text NOT NULL,
    date_depot  timestamptz NOT NULL DEFAULT now(),
    date_fin    timestamptz,
    etat        text NOT NULL DEFAULT 'en cours',
    erreur      text
);
