using System;
using System.Collections.Concurrent;
using TemplateObjet;
using logger;

namespace RepClient.Api
{
    /// <summary>
    /// Gestionnaire des clients api
    /// </summary>
    public class ApiClientsManager
    {
        ConcurrentDictionary<Type, IApiClient> _Clients = new ConcurrentDictionary<Type, IApiClient>();
        string _BaseURL;
        string _SessionToken;
        string _PinnedCertificateFingerPrint;

        /// <summary>
        /// Constructeur d'un nouveau gestionnaire d'api pour réplication
        /// </summary>
        /// <param name="baseURL">Url de base des api (http://localhost:3010 par exemple)</param>
        public ApiClientsManager(Uri baseURL = null) : this(baseURL?.ToString())
        {
        }

        /// <summary>
        /// Constructeur d'un nouveau gestionnaire d'api pour réplication
        /// </summary>
        /// <param name="baseURL">Url de base des api (http://localhost:3010 par exemple)</param>
        public ApiClientsManager(string baseURL)
        {
            Init(baseURL);
        }

        public void Init(Uri baseURL)
        {
            if (baseURL != null)
                Init(baseURL.ToString());
            else
                _BaseURL = "";
        }

        /// <summary>
        /// Initialisation des url de base des clients api
        /// </summary>
        /// <param name="baseURL">URL de base du site des api</param>
        public void Init(string baseURL)
        {
            if (baseURL != null)
            {
                //On retire le / que à la fin si l'on doit en ajouter un par la suite
                if (baseURL.EndsWith("/"))
                    baseURL = baseURL.Substring(0, baseURL.Length - 1);

                _BaseURL = baseURL;

                foreach (var c in _Clients)
                    c.Value.Init(new Uri(_BaseURL + c.Value.GetRootPath()));
            }
            else
                _BaseURL = "";
        }

        /// <summary>
        /// Récupère un client pour appeler une api spécifique
        /// </summary>
        /// <typeparam name="T">Type du client d'api</typeparam>
        /// <returns>le client d'api</returns>
        public T GetApi<T>() where T: IApiClient, new()
        {
            return (T)_Clients.GetOrAdd(typeof(T), _ =>
            {
                var api = new T();
                api.Init(new Uri(this._BaseURL + api.GetRootPath()));
                api.SetSessionToken(_SessionToken);
                api.SetPinnedCertificate(_PinnedCertificateFingerPrint);
                return api;
            });
        }

        public void SetCredentials(string token, string pinningCertificateFingerprint)
        {
            _SessionToken = token;
            _PinnedCertificateFingerPrint = pinningCertificateFingerprint;

            foreach (var c in _Clients)
            {
                c.Value.SetSessionToken(_SessionToken);
                c.Value.SetPinnedCertificate(_PinnedCertificateFingerPrint);
            }
        }
    }
}
