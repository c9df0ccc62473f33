/*
 * Wraps the packets of one reply. The last packet carries the answer code and error text, and the
 * earlier packets carry the content. Content is exposed lazily as packets or strings, and also as
 * concatenated text, as an XML fragment wrapped in a root element, or as a whole XML document.
 * GetException maps answer codes to exceptions, and for progress states it parses a percentage out
 * of the error text.
 */
using NetworkLayer.Comm;
using RepClient.RepMessaging;
using System;
using System.IO;
using System.Xml;

namespace RepClient
{
    public class RepMessage
    {

        public readonly RepProtocol AnswerCode;
        /// <summary>
        /// Set only for a single Query packet, as its query text minus the first character in lower
        /// case; it is null otherwise.
        /// </summary>
        public readonly string Notice;

        public readonly VNWPacket[] NativeResponse;


        /// <summary>
        /// True if any packet carries the Sensible property.
        /// </summary>
        public readonly bool bSensible;




        /// <summary>
        /// All packets except the last, which holds the status, built once and cached; with one
        /// packet the array is empty, and with three it holds the first two.
        /// </summary>
        private VNWPacket[] _Cache_PacketDatas;
        public VNWPacket[] PacketDatas
        {
            get
            {
                if (_Cache_PacketDatas == null)
                {
                    int iLen = NativeResponse.Length - 1;
                    _Cache_PacketDatas = new VNWPacket[iLen];

                    int i = 0;
                    foreach (var Pkt in NativeResponse)
                    {
                        if (i >= iLen)
                            break;
                        _Cache_PacketDatas[i] = Pkt;
                        i++;
                    }
                }
                return _Cache_PacketDatas;
            }
        }

        private string[] _Cache_StringDatas;
        /// <summary>
        /// Data strings of the same packets as PacketDatas, cached the same way.
        /// </summary>
        public string[] StringDatas
        {
            get
            {
                if (_Cache_StringDatas == null)
                {
                    int iLen = NativeResponse.Length - 1;
                    _Cache_StringDatas = new string[iLen];

                    int i = 0;
                    foreach (var Pkt in NativeResponse)
                    {
                        if (i >= iLen)
                            break;
                        _Cache_StringDatas[i] = Pkt.Data;
                        i++;
                    }
                }
                return _Cache_StringDatas;
            }
        }

        /// <summary>
        /// Data of the last packet; for progress codes it is read as comma-separated text with the
        /// value at index 1.
        /// </summary>
        public readonly string StrErr = "";

        /// <summary>
        /// Example: StrErr "x,42" gives a progression of 42, while a missing second field or
        /// non-numeric text gives 0; the value is also stored in Data["Progression"].
        /// </summary>
        private Exception FormatProgressionException(RepMessage Msg, int NoException)
        {
            int Progression = 0;
            string[] Array = Msg.StrErr.Split(new char[] { ',' });
            
            try
            {
                Progression = Convert.ToInt32(Array[1]);
            }
            catch { }
            
            var Exception = new logger.UEG_Exception(NoException, Progression);
            
            Exception.Data["Progression"] = Progression;
            
            return Exception;
        }

        /// <summary>
        /// Every branch throws the exception it builds instead of returning it; unknown codes carry
        /// both the answer code and StrErr.
        /// </summary>
        public Exception GetException()
        {
            switch (AnswerCode)
            {
                case RepProtocol.NotInstalled:
                    throw new logger.UEG_Exception(0x200003B, new object[0]);
                case RepProtocol.ServiceBaseMaintenance:
                    throw this.FormatProgressionException(this, 0x20000A0);
                case RepProtocol.ServiceDownloadingBase:
                    throw this.FormatProgressionException(this, 0x20000B0);
                case RepProtocol.ServiceRestoringBase:
                    throw this.FormatProgressionException(this, 0x200009F);
                case RepProtocol.ServiceUnpackBase:
                    throw this.FormatProgressionException(this, 0x20000B1);
                case RepProtocol.ServiceUploadingBase:
                    throw this.FormatProgressionException(this, 0x200009E);
                case RepProtocol.ServiceBaseUpdating:
                    throw this.FormatProgressionException(this, 0x20000A4);
                case RepProtocol.ServiceBaseConversionError:
                    throw new logger.UEG_Exception(0x20000AF, new object[0]);
                case RepProtocol.ServiceBaseFatalError:
                    throw new logger.UEG_Exception(0x20000B6, new object[0]);
                default:
                    throw new logger.UEG_Exception(0x200003E, new object[]{
					this.AnswerCode,
					this.StrErr
				});
            }
        }

        /// <summary>
        /// Needs at least one packet, and the answer code always comes from the last one.
        /// </summary>
        public RepMessage(params VNWPacket[] Packets) {
            if (Packets.Length < 1)
                throw new ArgumentException();

            NativeResponse = Packets;

            AnswerCode = (RepProtocol)Packets[Packets.Length - 1].iResponse;

            bSensible = false;
            // A lone Query packet is handled separately: it supplies the flag, Notice and StrErr,
            // and the loop below is skipped.
            if (Packets.Length == 1 && Packets[0].Type == VNWTypePacket.Query)
            {
                bSensible = (Packets[0].Properties & VNWProperties.Sensible) > 0;
                Notice = Packets[0].Query.Substring(1).ToLower();
                StrErr = Packets[0].Data;
                return;
            }

            for (int i = 0; i < Packets.Length; i++)
            {
                if ((Packets[i].Properties & VNWProperties.Sensible) > 0)
                    bSensible = true;

                if (i == Packets.Length - 1)
                    StrErr = Packets[i].Data;
            }
        }

        public StringReader GetContentsStringReader()
        {
            StringWriter Writer = new StringWriter();
            foreach (string Data in StringDatas)
            {
                Writer.Write(Data);
            }

            return new StringReader(Writer.ToString());
        }

        /// <summary>
        /// Wrapping the data in a root element lets several top-level elements or plain text parse,
        /// and that wrapper element is what gets returned.
        /// </summary>
        public XmlNode GetContentsXml()
        {
            string Data = "";
            foreach (string d in StringDatas)
                Data += d;

            var Doc = new System.Xml.XmlDocument();
            Doc.LoadXml("<netanswer>" + Data + "</netanswer>");
            return Doc.ChildNodes[0];
        }

        /// <summary>
        /// The concatenated data must form one well-formed document; empty data or several root
        /// elements make LoadXml throw.
        /// </summary>
        public XmlDocument GetContentsXmlDocument()
        {
            string Data = "";
            foreach (string d in StringDatas)
                Data += d;

            var Doc = new System.Xml.XmlDocument();
            Doc.LoadXml(Data);
            return Doc;
        }

        public XmlReader GetContentsXmlReader()
        {
            return new XmlNodeReader(GetContentsXmlDocument());
        }

    }
}
