/*
 * Serializable descriptions of data read protocols. The abstract base holds what every protocol
 * shares, the ASCII form adds a chosen file and a connector switch, and the ODBC form adds nothing
 * of its own.
 */
using System;

namespace BoardSharedStructures
{
    [Serializable]
    public abstract class DataReadProtocol
    {
        public int Idx { get; set; }

        public string Title { get; set; }

        public bool Log { get; set; }

        public bool OnErrorStop { get; set; }
    }

    [Serializable]
    public class AsciiDataReadProtocol : DataReadProtocol
    {
        /// <summary>
        /// File path that stands for every file of the protocol.
        /// </summary>
        public const string READALLFILES = "*";

        public bool BoardConnector { get; set; }

        public DataReaderFile SelectedFile { get; set; }
    }

    [Serializable]
    public class ODBCDataReadProtocol : DataReadProtocol
    {
    }

    [Serializable]
    public class DataReaderFile
    {
        public string Path { get; set; }
    }
}
