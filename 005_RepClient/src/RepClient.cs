using System.Data;
using System.Security.Cryptography;
using SYTANIALicence;
using TemplateObjet;
using LoadResources;
using RepCommon;
using RepClient.Utilitaires;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using JObject = Newtonsoft.Json.Linq.JObject;
using JArray = Newtonsoft.Json.Linq.JArray;
using JValue = Newtonsoft.Json.Linq.JValue;
using RepClient.RepMessaging;
using RepClient.Exceptions;
using RepClient.Constantes;
using System.Net.Http;
using System.Runtime.Remoting.Channels;
using RepClient.Api;

namespace RepClient
{
	/// <summary>
	/// Objet déclencheur d'évènement lors de la reception d'une annonce réplicateur
	/// </summary>
	public delegate void AnnouncerRepDiscoverEventHandler(NewAnnouncer Source, Announce RepFound);
	/// <summary>
	/// Objet déclencheur d'évènement du réplicateur
	/// </summary>
	public delegate void RepClientEventHandler(RepStream Replicateur);
	/// <summary>
	/// Objet déclencheur d'évènement du réplicateur
	/// </summary>
	public delegate void RepClientLoginEventHandler(ProgressTraitment Traitment, RepStream Replicateur, RepConnectedUser Infos);
	/// <summary>
	/// Objet déclencheur d'évènement du réplicateur lors de la reception d'info sur le service
	/// </summary>
	public delegate void RepClientConnectEventHandler(ProgressTraitment Traitment, RepStream Replicateur, RepServerInfos Infos);
	/// <summary>
	/// Objet déclencheur d'évènement du réplicateur lors d'un changement du context
	/// </summary>
	public delegate void RepConfigChangeEventHandler(RepConfig Source);
	/// <summary>
	/// Objet déclencheur d'évènement RepRemoteConfig
	/// </summary>
	public delegate void RepRemoteConfigChangeEventHandler(RepConfig Source, RepRemoteConfig OldConfiguration, IDbConnection SqlConnection);
}
