using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Net.Sockets;

using System.Collections.Generic;


using System.Drawing;
using System.Windows.Forms;


namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// This object is intended to exchange data with a PLC using the TCP/IP protocol
    /// </summary>
    public class TcpServer : InteractiveObject
    {
        private Socket socket = null;
        private IPEndPoint serverEndPoint = null;
        public readonly InteractiveDecimal ServerPortProperty;
        /// <summary>
        /// Holds only clients that were online when accepted; each one leaves the list when its
        /// Online property turns false, or on Disconnect.
        /// </summary>
        private readonly List<TcpClient> activeClients = new List<TcpClient>();

        /// <summary>
        /// Internal states of this server
        /// </summary>
        private enum TcpServerStates
        {
            SOCKET_CREATION_ERROR,
            SOCKET_SHUTDOWN_ERROR,
            CLIENTS_SHUTDOWN_ERROR
        }

        /// <summary>
        /// TcpServer constructor
        /// </summary>
        public TcpServer()
        {
            // Range 0 to 65535, default 0. With 0 the operating system picks a free port at Bind,
            // so the real port is known only once listening.
            this.ServerPortProperty = new InteractiveDecimal(this, "Port", false, 0, 0, 65535);
        }

        public override void Dispose()
        {
            try
            {
                this.ServerPortProperty.Dispose();
            }
            finally
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// Local port in use
        /// </summary>
        public int Port
        {
            get
            {
                // While online, report the port the socket actually bound, which differs from the
                // configured value when that value is 0.
                if (this.Online)
                {
                    if (this.socket.LocalEndPoint is System.Net.IPEndPoint)
                        return ((System.Net.IPEndPoint)this.socket.LocalEndPoint).Port;
                }
                return (int)ServerPortProperty.Value;
            }
        }

        /// <summary>
        /// Accept any remote connection and return a TcpClient object
        /// when connected
        /// </summary>
        /// <returns>TcpClient object to communicate with the PLC</returns>
        public virtual TcpClient Accept()
        {

            //Wait for a client
            Socket clientSocket = this.socket.Accept();

            // Socket.Accept above blocks until a remote peer connects, so callers normally run
            // this on their own thread.
            TcpClient c = Accept(clientSocket);
            if (c != null)
            {
                // A client that is already offline is returned but not tracked, so its disposal is
                // left to the caller.
                if (c.Online)
                {
                    c.OnlineProperty.PropertyWritten += TcpClientOnlineProperty_PropertyUpdated;
                    lock (activeClients) activeClients.Add(c);
                }
            }

            return c;
        }

        /// <summary>
        /// Create a TcpClient object
        /// </summary>
        /// <returns>A new TcpClient object</returns>
        protected virtual TcpClient Accept(Socket clientSocket)
        {
            // Derived servers override this to wrap the socket in a specialised client.
            TcpClient client = new TcpClient(clientSocket);
            return client;
        }

        /// <summary>
        /// Bind on any port and start listening for incoming connections
        /// </summary>
        protected override void Connect()
        {
            // IPAddress.Any listens on every IPv4 interface of the machine.
            this.serverEndPoint = new IPEndPoint(IPAddress.Any, (int)ServerPortProperty.Value);

            try
            {
                this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                this.socket.Bind(this.serverEndPoint);
                // Up to 10 pending connections may queue before Accept takes them.
                this.socket.Listen(10);

                //Reset internal state
                this.StateProperty.Reset(TcpServerStates.SOCKET_CREATION_ERROR);

                System.Console.WriteLine("{0} is now listening on port {1}", this.DisplayName, this.Port);
            }
            catch (Exception ex)
            {
                // Record the failure in the state before rethrowing, so the device view shows why
                // connecting failed.
                this.StateProperty.Set(IOStateLevels.Error, TcpServerStates.SOCKET_CREATION_ERROR, "Failed to create socket: " + ex.Message);
                throw;
            }

        }

        /// <summary>
        /// Close all opened sockets
        /// </summary>
        protected override void Disconnect()
        {
            System.Console.WriteLine("Disconnecting {0}", this.DisplayName);

            //Reset internal state
            this.StateProperty.Reset(TcpServerStates.CLIENTS_SHUTDOWN_ERROR);

            // Taken out under the lock, since clients are accepted and dropped on other threads.
            TcpClient[] clients;
            lock (activeClients)
            {
                clients = activeClients.ToArray();
                this.activeClients.Clear();
            }
            foreach (TcpClient c in clients)
            {
                // Unsubscribe first: setting Online false would otherwise run the handler, which
                // disposes the client a second time.
                c.OnlineProperty.PropertyWritten -= TcpClientOnlineProperty_PropertyUpdated;

                try
                {
                    c.Online = false;
                    c.Dispose();
                }
                catch (Exception ex)
                {
                    // One failing client is only a warning; the loop goes on closing the rest.
                    this.StateProperty.Set(IOStateLevels.Warning, TcpServerStates.CLIENTS_SHUTDOWN_ERROR, "Failed to close one or more : " + ex.Message);
                }
            }

            //Cleanup network sockets
            try
            {

                // A listening socket has no connection to shut down (Shutdown throws there), so
                // it is only closed.
                socket.Close();

                //Reset internal state
                this.StateProperty.Reset(TcpServerStates.SOCKET_SHUTDOWN_ERROR);
            }
            catch (Exception ex)
            {
                // A socket failure is reported as a warning instead of thrown, so Disconnect
                // always returns.
                this.StateProperty.Set(IOStateLevels.Warning, TcpServerStates.SOCKET_SHUTDOWN_ERROR, "Failed to close the socket: " + ex.Message);
            }
        }

        /// <summary>
        /// Called for all client sockets to remove them from the list of active clients when lost
        /// </summary>
        private void TcpClientOnlineProperty_PropertyUpdated(object sender, EventArgs e)
        {
            // The sender is always a client's OnlineProperty, whose Device is that TcpClient.
            InteractiveBoolean onlineProperty = (InteractiveBoolean)sender;
            TcpClient client = (TcpClient)onlineProperty.Device;
            // Only the switch to offline matters; coming back online is ignored.
            if (!client.Online)
            {
                client.Dispose();
                client.OnlineProperty.PropertyWritten -= TcpClientOnlineProperty_PropertyUpdated;
                lock (activeClients) this.activeClients.Remove(client);
            }
        }

        /// <summary>
        /// Export information stored in this object to a .sls file
        /// </summary>
        /// <param name="dstFile">Path to an empty, opened file</param>
        /// <param name="output">Instance to a StreamWriter that take care of the output file</param>
        protected override void XMLTags(string dstFile, StreamWriter output)
        {
            base.XMLTags(dstFile, output);
            output.WriteLine(string.Format("<server port=\"{0}\" />", ServerPortProperty.Value));
        }

        /// <summary>
        /// Read a specific tag in a .sls file at device area and take care of local informations
        /// </summary>
        /// <param name="srcFile">Path of the file to read</param>
        /// <param name="input">Handle to a XmlReader that wraps the file to process</param>
        protected override void XMLTag(string srcFile, XmlReader input)
        {
            if (input.Name == "server") ImportAttribute(input, "port", ServerPortProperty);
            base.XMLTag(srcFile, input);
        }

        #region Virtual methods to support other devices

        /// <summary>
        /// Generic manufactured value for this device
        /// </summary>
        public override string Manufacturer { get { return "Generic"; } }

        /// <summary>
        /// Generic product designation for this device
        /// </summary>
        public override string ProductDesignation { get { return "TCP/IP server"; } }

        /// <summary>
        /// Should be reimplemented if the device come with its own picture
        /// </summary>
        /// <param name="name">Request a specific image for that name</param>
        /// <returns>A new image</returns>
        public override System.Drawing.Image GetPicture(string name)
        {
            switch (name)
            {
                case "Icon":
                default:
                    // Every name, "Icon" or not, gets the same image.
                    return DevicesResources.TcpClient;
            }
        }

        /// <summary>
        /// This function provides a list of ConfigurationPanel objects available for this device
        /// </summary>
        public override List<ConfigurationPanel> GetConfigurationPanels()
        {
            List<ConfigurationPanel> panels = base.GetConfigurationPanels();

            return panels;
        }

        /// <summary>
        /// Additions to the device's view MenuStrip, null if none
        /// </summary>
        public override ToolStripItem[] MenuItems { get { return null; } }

        #endregion
    }
}
