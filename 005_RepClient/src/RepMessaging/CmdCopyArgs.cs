/*
 * Table name and condition string in an XML-serializable argument object; the parameterless
 * constructor leaves both empty.
 */
using TemplateObjet;

namespace RepClient.RepMessaging
{
    public class CmdCopyArgs: SerializableXml<CmdCopyArgs>
    {
        public string Table = "";
        public string Condition = "";

        public CmdCopyArgs()
        {
        }

        public CmdCopyArgs(string Table, string Condition)
        {
            this.Table = Table;
            this.Condition = Condition;
        }
    }
}
