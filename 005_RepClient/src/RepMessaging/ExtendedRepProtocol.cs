namespace RepClient.RepMessaging
{
    /// <summary>
    /// Structure pour le résultat de Send quand on installe un handler pour
    /// recevoir les messages intermédiaires
    /// </summary>
    public class ExtendedRepProtocol
    {
        public RepProtocol Response;
        public int Percent;

        public ExtendedRepProtocol(RepProtocol Response)
        {
            this.Response = Response;
            this.Percent = -1;
        }

        public ExtendedRepProtocol(RepProtocol Response, int Percent)
        {
            this.Response = Response;
            this.Percent = Percent;
        }
    };
}
