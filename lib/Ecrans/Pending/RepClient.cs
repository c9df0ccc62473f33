// TEMPORARY (until 005_RepClient builds on main): the part of the session that the screens read.
namespace RepClient
{
    public class RepStream
    {
        public IOLicence.IOLicence CurrentLicence { get; set; }
        public IOLicence.Rights CurrentRights { get; set; }
    }
}
