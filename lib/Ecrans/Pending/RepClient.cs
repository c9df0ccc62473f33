// TEMPORARY (until 005_RepClient builds on main): the part of the session that the screens read.
namespace RepClient
{
    public class RepStream
    {
        public IOLicence.IOLicence CurrentLicence { get; set; }
        /// <summary>The service the program is connected to (its store).</summary>
        public ServiceInfos CurrentService { get; set; } = new ServiceInfos();
    }
}
