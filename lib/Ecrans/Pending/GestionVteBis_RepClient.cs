// TEMPORARY (until 005_RepClient builds on main): what the session tells of the service the program is connected to.
namespace RepClient
{
    public class ServiceInfos
    {
        /// <summary>The store the service runs for.</summary>
        public string NoMagasin = "";
    }
}
