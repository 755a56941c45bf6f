using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using BoardSharedStructures;
using BoardSharedStructures.Security;

namespace BoardBaseClasses
{
    /// <summary>
    /// State of the running client: its connection, user, open capsule and screen.
    /// Holds no WPF-typed field, so it loads where WPF is missing.
    /// </summary>
    public class BoardContext
    {
        public static BoardContext Current { get; set; } = new BoardContext();

        ObservableCollection<string> m_AvailableDatabases;

        public bool IsServer { get; set; }

        public bool IsConnected { get; set; }

        public bool IsAdministrator { get; set; }

        public int RunningDataEntries { get; set; }

        public CrawlerStatusEnum CrawlerStatus { get; set; }

        public Capsule CurrentCapsule { get; set; }

        public Screen CurrentScreen { get; set; }

        public Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// The client's main window. Typed object, so that its callers load where WPF is missing.
        /// </summary>
        public object MainWindow => Application.Current?.MainWindow;

        /// <summary>
        /// Databases of the server, unless the client set its own list.
        /// </summary>
        public ObservableCollection<string> AvailableDatabases
        {
            get { return m_AvailableDatabases ?? new ObservableCollection<string>(BoardServerInterface.BoardServerInterface.Databases.Keys); }
            set { m_AvailableDatabases = value; }
        }

        public bool IsBroadcastingEnabled => LicenseUtils.IsAtLeast(LicenseType.Server);

        public DataDictionary GetDataDictionary(string databaseName)
        {
            return BoardServerInterface.BoardServerInterface.GetDataDictionary(databaseName);
        }

        public string GetCurrentUsername()
        {
            return Environment.UserName;
        }
    }
}
