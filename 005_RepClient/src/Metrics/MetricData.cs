/*
 * A metric entry: a code and its value held as text.
 */
namespace RepClient.Metrics
{
    public class MetricData
    {
        public string Code;
        public string Value;
    }
}
