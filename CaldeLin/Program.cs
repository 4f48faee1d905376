/*
 * Runs a Windows console process that keeps a Wi-Fi interface joined to one configured access
 * point and reports pairing status over named pipes. Main reads a JSON config from the system
 * directory, starts a server pipe that accepts connect-ap and get-apinfo requests, starts a client
 * pipe, then drives a one-second timer until waitHandle is signalled. The timer callback is a
 * state machine on InitState: state 1 watches the current SSID, reports connect and disconnect
 * changes and counts toward auto-pairing, and state 2 installs a profile and connects, then
 * returns to state 1. Three groups of settings are shared: strConfig* mirrors the file, strRemote*
 * holds a pipe request until the timer takes it, and the unprefixed set is the target of the next
 * connect attempt.
 */
using NativeWifi;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Threading;
using PipesServerTest;
using PipesClientTest;
using Newtonsoft.Json;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;

namespace CaldeLin
{
    class Program
    {
		//=========================================================================================
		// global variable
		static bool bErrorToLogFile = true;
		/// <summary>
		/// Set when the config file is read or written; it gates the status-change reports in timer
		/// state 1 and the autoParing-only rewrite after a failed connect.
		/// </summary>
		static bool bGotConfigFile = false;
		static bool bTimerEntryDebugMessage = false;
		/// <summary>
		/// Main blocks on this after starting the timer; once it is signalled, Main stops the timer
		/// and detaches both pipe handlers.
		/// </summary>
		static ManualResetEvent waitHandle = new ManualResetEvent(false);
		static System.Timers.Timer _TimersTimer;
		/// <summary>
		/// Mirror of fecpar.cfg. "enable"/"disable" and "yes"/"no" are compared as exact,
		/// case-sensitive strings, so "Enable" counts as not enabled.
		/// </summary>
		static string strConfigAutoParing = "disable";
		static string strConfigPared = "no";
		static string strConfigSSID = "";
		static string strConfigKey = "";
		static string strConfigXmlProfile = "";
		/// <summary>
		/// Target of the next ConnectToAP call, copied from either the config set or the remote set
		/// just before InitState becomes 2.
		/// </summary>
		static string strAutoParing = "disable";
		static string strPared = "no";
		static string strSSID = "";
		static string strKey = "";
		static string strXmlProfile = "";
		/// <summary>
		/// Written by the pipe server handler and handed to the timer through
		/// bReceiveRemoteCommand, which the timer clears after copying these values.
		/// </summary>
		static string strRemoteAutoParing = "disable";
		static string strRemotePared = "no";
		static string strRemoteSSID = "";
		static string strRemoteKey = "";
		static string strRemoteXmlProfile = "";
		static bool bReceiveRemoteCommand = false;
		/// <summary>
		/// Either "Connected" or "Disconnected". Timer state 1 compares against it so an
		/// update-smartparing event is sent once per change, not on every tick.
		/// </summary>
		static string strParingStatus = "Disconnected";
		static WlanClient client;
		static string strCurrentConnectSSID = "";
		static string strCurrentConnectState = "Disconnected";
		/// <summary>
		/// 1 means monitor, 2 means attempt a connection on the next tick; Main sets it to 1 or 2
		/// before the timer starts.
		/// </summary>
		static int InitState = 0;
		/// <summary>
		/// With the 1000 ms interval and a value of 10, auto-pairing starts on the 11th mismatched
		/// tick. The count is reset only in state 2, so mismatched ticks keep accumulating even if
		/// the configured SSID is connected again in between.
		/// </summary>
		static int nAutoParingInterval = 10;
		static int nAutoParingCount = 0;
		static bool bLaunchBySystemAccount = false;
		static bool bAllowRunByUserAccount = true;
		public delegate string ServerMessageDelegate(string NewMessage);
		public delegate string ClientMessageDelegate(string NewCommand,string NewMessage);
		//=========================================================================================
		static PipeServer _pipeServer;
		static PipeClient _pipeClient;
		/// <summary>
		/// Appends a timestamped line to error_log_paring.txt in the current working directory and
		/// creates the file on first use. File errors are not caught here, so they reach the
		/// caller, including callers that log from inside their own catch blocks.
		/// </summary>
		private static void ErrorLog(string strErr)
        {
            if (bErrorToLogFile == true)
            {
				string tmpStr = string.Format("{0:yyyy/MM/dd HH:mm:ss} : {1}\r\n", DateTime.Now, strErr);
				string projectDirectoryPath = Directory.GetCurrentDirectory();
				string path = projectDirectoryPath + "\\error_log_paring.txt";
				if (!File.Exists(path))
				{
					System.IO.File.WriteAllText(path, tmpStr);
				}
				else
				{
					System.IO.File.AppendAllText(path, tmpStr);
				}

			}
		}
        /// <summary>
        /// Reads the whole source into one buffer and writes it DES-encrypted to encryptFile with
        /// the default CBC mode and PKCS7 padding. Each of the fixed ASCII key and IV must be 8
        /// bytes for DES. Padding rounds up to the next multiple of 8, so 20 bytes become 24 and 16
        /// bytes become 24. Returns silently on a null or empty path or a missing source.
        /// </summary>
        static void EncryptFile(string sourceFile, string encryptFile)
        {
            if (string.IsNullOrEmpty(sourceFile) || string.IsNullOrEmpty(encryptFile))
                return;
            if (!File.Exists(sourceFile))
                return;
			DESCryptoServiceProvider mCrypto = new DESCryptoServiceProvider();
			byte[] key = System.Text.Encoding.ASCII.GetBytes("KEY-XXXX");
			byte[] vector = System.Text.Encoding.ASCII.GetBytes("IV--XXXX");
			mCrypto.Key = key;
			mCrypto.IV = vector;

			using (FileStream plainInput = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
			{
				using (FileStream encryptOutput = new FileStream(encryptFile, FileMode.Create, FileAccess.Write))
				{
					byte[] buff = new byte[plainInput.Length];
					plainInput.Read(buff, 0, buff.Length);
					using (CryptoStream cryptoInput = new CryptoStream(encryptOutput, mCrypto.CreateEncryptor(), CryptoStreamMode.Write))
					{
						cryptoInput.Write(buff, 0, buff.Length);
						cryptoInput.FlushFinalBlock();
					}
				}
			}
		}
		/// <summary>
		/// Inverse of EncryptFile with the same key and IV. The output file is created or truncated
		/// before decryption starts. FlushFinalBlock strips the padding and throws a
		/// CryptographicException if the input was not produced with the same key, IV and padding.
		/// </summary>
		static void DesDecryptFile(string encryptFile, string decryptFile)
        {
            if (string.IsNullOrEmpty(encryptFile) || string.IsNullOrEmpty(decryptFile))
                return;
            if (!File.Exists(encryptFile))
                return;

			DESCryptoServiceProvider mCrypto = new DESCryptoServiceProvider();
			byte[] key = System.Text.Encoding.ASCII.GetBytes("KEY-XXXX");
			byte[] vector = System.Text.Encoding.ASCII.GetBytes("IV--XXXX");
			mCrypto.Key = key;
			mCrypto.IV = vector;

			using (FileStream encryptFileStream = new FileStream(encryptFile, FileMode.Open, FileAccess.Read))
			{
				using (FileStream decryptFileStream = new FileStream(decryptFile, FileMode.Create, FileAccess.Write))
				{
					Byte[] buffer = new Byte[encryptFileStream.Length];
					encryptFileStream.Read(buffer, 0, buffer.Length);
					using (CryptoStream cs = new CryptoStream(decryptFileStream, mCrypto.CreateDecryptor(), CryptoStreamMode.Write))
					{
						cs.Write(buffer, 0, buffer.Length);
						cs.FlushFinalBlock();
					}
				}
			}
		}
		/// <summary>
		/// Writes to the Windows system directory, so the process needs write access there. 'pared'
		/// is always written as 'yes'. The XML profile is stored as Base64 of its UTF-8 bytes so
		/// its quotes and angle brackets need no escaping. ssid and key are written as
		/// single-quoted JSON strings, so O'Net becomes 'O\'Net'. On failure it logs, returns false
		/// and leaves bGotConfigFile unchanged.
		/// </summary>
		static bool WriteParingConfigFile()
        {
			bool bResult = false;
			string strFilePath = Environment.SystemDirectory + "\\fecpar.cfg";

			try
            {
				string strXml = Convert.ToBase64String(System.Text.Encoding.GetEncoding("utf-8").GetBytes(strConfigXmlProfile));
				string strTmp = string.Format("{{'paringConfig':{{'autoParing':'{0}','pared':'yes','ssid':{1},'key':{2},'xml':'{3}'}}}}", strConfigAutoParing, JsonConvert.ToString(strConfigSSID, '\''), JsonConvert.ToString(strConfigKey, '\''), strXml);


				System.IO.File.WriteAllText(strFilePath, strTmp);
				bGotConfigFile = true;
				bResult = true;
			}
			catch(Exception ex)
            {
				ErrorLog("WriteParingConfigFile error!!!!!!");
				ErrorLog(ex.Message);
			}
			return bResult;
		}
		/// <summary>
		/// Reads the single-quoted JSON written by WriteParingConfigFile through dynamic member
		/// access. Any parse, missing-member or Base64 error is logged and returns false, but
		/// fields assigned before the failing step keep their new values.
		/// </summary>
		static bool GetParingConfigFile()
		{
			bool bResult = false;
			string strFilePath = Environment.SystemDirectory + "\\fecpar.cfg";

			if (System.IO.File.Exists(strFilePath) == true)
			{
				try
				{
					dynamic json = JsonConvert.DeserializeObject(System.IO.File.ReadAllText(strFilePath));
					strConfigAutoParing = json.paringConfig.autoParing;
					strConfigPared = json.paringConfig.pared;
					strConfigSSID = json.paringConfig.ssid;
					strConfigKey = json.paringConfig.key;
					string strTmp = json.paringConfig.xml;
					strConfigXmlProfile = System.Text.Encoding.GetEncoding("utf-8").GetString(Convert.FromBase64String(strTmp));

					bGotConfigFile = true;
					bResult = true;
				}
				catch (Exception ex)
				{
					ErrorLog("GetParingConfigFile error!!!!!!");
					ErrorLog(ex.Message);
				}
			}
			return bResult;
		}
		static string ConvertHexString(string strInput)
		{
			// Hex-encodes the string's bytes in Encoding.Default, uppercase with no separators, so
			// "AB" becomes "4142". For non-ASCII SSIDs the bytes depend on that encoding.
			return BitConverter.ToString(Encoding.Default.GetBytes(strInput)).Replace("-", "");
		}
		static void InitServerNamePipe()
		{
			// Create an instance of the class that listens for Pipe messages
			_pipeServer = new PipeServer();
			// Subscribe to our PipeMessage event to check for Pipe messages
			_pipeServer.PipeMessage += ServerPipesMessageHandler;
			// Listen on the pipe named "CaldeLinPipe"
			_pipeServer.Listen("CaldeLinPipe");
		}
		static void DeInitServerNamePipe()
		{
			// Detaches the handler and drops the reference, so later requests no longer reach
			// ServerPipesMessageHandler.
			_pipeServer.PipeMessage -= ServerPipesMessageHandler;
			_pipeServer = null;

		}
		/// <summary>
		/// The returned string is the reply for the request. Commands are matched case-sensitively,
		/// and unknown commands, delay-connect-ap and any exception all return an empty string. The
		/// reply's command_id is always 'abc12345' and is not taken from the request.
		/// </summary>
		private static string ServerPipesMessageHandler(string message)
        {
			string strResult = "";
			try
            {
                Console.WriteLine(message);

                dynamic json = JsonConvert.DeserializeObject(message);
				string strCommandID = json.command_id;
				string strCommand = json.command;
				if (String.Compare(strCommand, "connect-ap") == 0) {
					Console.WriteLine("connect-ap");
					strRemoteAutoParing = json.parameters.paringConfig.autoParing;
					strRemotePared = json.parameters.paringConfig.pared;
					strRemoteSSID = json.parameters.paringConfig.ssid;
					strRemoteKey = json.parameters.paringConfig.key;
                    // Feeds the profile's SSID hex element, so "Lab" becomes "4C6162".
                    string strHexString = ConvertHexString(strRemoteSSID);
                    // Builds a WPA2-PSK/AES profile whose name is the SSID. SecurityElement.Escape
                    // turns & < > " ' into XML entities, so "A&B" becomes "A&amp;B".
                    strRemoteXmlProfile = string.Format("<?xml version=\"1.0\"?><WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\"><name>{0}</name><SSIDConfig><SSID><hex>{1}</hex><name>{0}</name></SSID></SSIDConfig><connectionType>ESS</connectionType><connectionMode>auto</connectionMode><MSM><security><authEncryption><authentication>WPA2PSK</authentication><encryption>AES</encryption><useOneX>false</useOneX></authEncryption><sharedKey><keyType>passPhrase</keyType><protected>false</protected><keyMaterial>{2}</keyMaterial></sharedKey></security></MSM></WLANProfile>", System.Security.SecurityElement.Escape(strRemoteSSID), strHexString, System.Security.SecurityElement.Escape(strRemoteKey));

                    // The reply reports ok right away, before any connection is attempted. The
                    // outcome arrives later as an update-smartparing event sent through the client
                    // pipe.
                    strResult = "{command_id:'abc12345',command:'connect-ap',result:{'return':'ok'}}";
					// Set after every remote field is assigned. The timer copies them on its next
					// state-1 tick, and a second connect-ap that arrives before then overwrites
					// the first.
					bReceiveRemoteCommand = true;
				}
				else if (String.Compare(strCommand, "delay-connect-ap") == 0)
				{
					Console.WriteLine("delay-connect-ap");
				}
				else if (String.Compare(strCommand, "get-apinfo") == 0)
				{
					Console.WriteLine("get-apinfo");
					// An empty configured SSID is reported as Disconnected without querying any
					// interface.
					if (strConfigSSID.Length > 0)
					{
						strCurrentConnectSSID = CurrentConnectedSSID();
						if (string.Compare(strCurrentConnectSSID, strConfigSSID) == 0)
							strParingStatus = "Connected";
						else
							strParingStatus = "Disconnected";
					}
					else
                    {
						strParingStatus = "Disconnected";
					}
					// The xml field is always sent empty, while ssid and key are single-quoted and
					// escaped as in the config file.
					strResult = string.Format("{{command_id:'abc12345',command:'get-apinfo',result:{{'paringStatus':'{0}','paringConfig': {{'autoParing': '{1}','pared' : '{2}','ssid': {3},'key': {4},'xml': ''}}}}}}", strParingStatus, strConfigAutoParing, strConfigPared, JsonConvert.ToString(strConfigSSID, '\''), JsonConvert.ToString(strConfigKey, '\''));
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}

			return strResult;
		}
        static void InitClientNamePipe()
        {
			// Create an instance of the pipe client
			_pipeClient = new PipeClient();
			// Subscribe to our PipeMessage event to check for Pipe messages
			_pipeClient.PipeMessage += ClientPipesMessageHandler;
		}
		static void DeInitClientNamePipe()
		{
			_pipeClient.PipeMessage -= ClientPipesMessageHandler;
			_pipeClient = null;
		}
		/// <summary>
		/// Returns an empty string whatever command and message it receives.
		/// </summary>
		public static string ClientPipesMessageHandler(string command, string message)
		{

			string strResult = "";
			return strResult;
		}
		/// <summary>
		/// Wifi Api ======================================================================
		/// </summary>

		static bool InitWlanClient()
		{
			// Every WLAN query and connect in this class goes through this client, so it must
			// exist before CurrentConnectedSSID or ConnectToAP run.
			client = new WlanClient();
			return true;
		}
		/// <summary>
		/// Returns the SSID of the first interface in the Connected state. It returns an empty
		/// string if no interface is connected or if the query throws, which is logged.
		/// </summary>
		static string CurrentConnectedSSID()
        {
			string strResult = "";
			try
            {
				foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
				{
					if (wlanIface.InterfaceState == Wlan.WlanInterfaceState.Connected)
					{
                        Wlan.Dot11Ssid ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
						strResult = GetStringForSSID(ssid);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ErrorLog("CurrentConnectedSSID error!!!!!!");
				ErrorLog(ex.Message);
			}
			return strResult;
		}
		/// <summary>
		/// Runs netsh hidden and reads all of its output before waiting, so a full output pipe
		/// cannot stall the child. Callers ignore the returned text.
		/// </summary>
		static string DisconnectWifi()
		{
			string strResult = "";
			string allStdOut = "";
			string strFileName = "netsh";
			Process myProcess = new Process();
			myProcess.StartInfo.FileName = strFileName;
			myProcess.StartInfo.Arguments = String.Format("wlan disconnect");
			myProcess.StartInfo.UseShellExecute = false;
			myProcess.StartInfo.RedirectStandardOutput = true;
			myProcess.StartInfo.CreateNoWindow = true;
			myProcess.Start();
			allStdOut = myProcess.StandardOutput.ReadToEnd();
			myProcess.WaitForExit(1000);
			myProcess.Close();
			if (allStdOut.Length > 0)
			{
				strResult = allStdOut;
			}
			return strResult;
		}
		static string DeleteWifiProfile(string strProfile)
        {
			string strResult = "";
			string allStdOut = "";
			string strFileName = "netsh";
			Process myProcess = new Process();
			myProcess.StartInfo.FileName = strFileName;
			// Removes double quotes so the name stays inside one quoted argument, and treats null
			// as empty, so My"Net becomes "MyNet". The SSID is passed because the profiles built
			// here are named after it.
			myProcess.StartInfo.Arguments = String.Format("wlan delete profile \"{0}\"", (strProfile ?? "").Replace("\"", ""));
			myProcess.StartInfo.UseShellExecute = false;
			myProcess.StartInfo.RedirectStandardOutput = true;
			myProcess.StartInfo.CreateNoWindow = true;
			myProcess.Start();
			allStdOut = myProcess.StandardOutput.ReadToEnd();
			myProcess.WaitForExit(1000);
			myProcess.Close();
			if (allStdOut.Length > 0)
			{
				strResult = allStdOut;
			}
			return strResult;
		}
		/// <summary>
		/// Tries each interface in turn, including ones not connected. It succeeds only when an
		/// interface ends up Connected with an SSID exactly equal to strSSID, and it stops at the
		/// first success. An exception on any interface ends the loop and returns false.
		/// </summary>
		static bool ConnectToAP()
		{
			bool bResult = false;
			ErrorLog(string.Format("ConnectToAP...."));
			Console.WriteLine("ConnectToAP....");
			try {
				foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
				{
					if (wlanIface.InterfaceState == Wlan.WlanInterfaceState.Connected)
					{
						Wlan.Dot11Ssid ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
						Console.WriteLine("CurrentConnection  {0}.", GetStringForSSID(ssid));
					}
					Console.WriteLine("DisconnectWifi & DeleteProfile....");
					DisconnectWifi();
					DeleteWifiProfile(strSSID);
					// Short pause after the external netsh calls and before the profile is set
					// through the API.
					System.Threading.Thread.Sleep(500);
					Console.WriteLine("Set Profile.....and Connect.....");
					// The true argument overwrites an existing profile with the same name for all
					// users.
					wlanIface.SetProfile(Wlan.WlanProfileFlags.AllUser, strXmlProfile, true);
					// Waits up to 10000 ms. Its result is ignored, and the interface state checked
					// below decides success.
					wlanIface.ConnectSynchronously(Wlan.WlanConnectionMode.Profile, Wlan.Dot11BssType.Any, strSSID, 10000);
					if (wlanIface.InterfaceState == Wlan.WlanInterfaceState.Connected)
					{
						Console.WriteLine("ConnectionComplete.....");
                        Wlan.Dot11Ssid newSsid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
						Console.WriteLine("CurrentConnection  {0}.", GetStringForSSID(newSsid));
						if ( String.Compare(GetStringForSSID(newSsid), strSSID) == 0)
                        {
							Console.WriteLine("Connect to {0} OK", strSSID);
							bResult = true;
							ErrorLog(string.Format("ConnectToAP is connected."));
							break;
						}
					}
					else
                    {
						Console.WriteLine("Connection not connected !!!!");
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("ConnectToAP error!!!!!!");
				ErrorLog("ConnectToAP error!!!!!!");
				ErrorLog(ex.Message);
			}
			return bResult;
		}
		static string GetStringForSSID(Wlan.Dot11Ssid ssid)
		{
			// Decodes only the first SSIDLength bytes as ASCII. Non-ASCII bytes become '?', so
			// such an SSID never equals a configured one in the comparisons here.
			return Encoding.ASCII.GetString(ssid.SSID, 0, (int)ssid.SSIDLength);
		}
		///
		//Processer ==============================================================================
		

		private static void _TimersTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (bTimerEntryDebugMessage == true)
				Console.WriteLine("_TimersTimer_Elapsed.........Start");

			// The timer is stopped here and restarted at the end, so a connect attempt lasting
			// several seconds never overlaps the next tick. The next tick fires 1 s after this
			// handler finishes.
			_TimersTimer.Stop();
			if (InitState == 0)
			{


			}
			else if (InitState == 1)
			{
				// A pending remote command takes priority, and on that tick no monitoring or
				// auto-pairing is done.
				if (bReceiveRemoteCommand == true)
				{
					Console.WriteLine(string.Format("ReceiveRemoteCommand ssid:{0}", strRemoteSSID));
					ErrorLog(string.Format("ReceiveRemoteCommand ssid:{0}", strRemoteSSID));
					bReceiveRemoteCommand = false;
					strAutoParing = strRemoteAutoParing;
					strPared = strRemotePared;
					strSSID = strRemoteSSID;
					strKey = strRemoteKey;
					strXmlProfile = strRemoteXmlProfile;
					InitState = 2;

				}
				else {
					//Detect current pared ap
					strCurrentConnectSSID = CurrentConnectedSSID();
                    if (bGotConfigFile == true)
                    {
						if (strCurrentConnectSSID.Length > 0) {

							// The status switches to Connected only when the connected SSID is the
							// configured one; connecting to a different SSID leaves it unchanged.
							if ((String.Compare(strParingStatus, "Disconnected") == 0)
								&&
								(string.Compare(strCurrentConnectSSID, strConfigSSID) == 0))
                            {
								string strEvt = string.Format("{{command_id:'abc12345',command:'update-smartparing',parameters:{{'paringStatus':'connected','message':'','paringConfig':{{'autoParing':'{0}','pared':'yes','ssid':{1},'key':{2},'xml':''}}}}}}", strConfigAutoParing, JsonConvert.ToString(strConfigSSID, '\''), JsonConvert.ToString(strConfigKey, '\''));
								_pipeClient.SendAndGet(strEvt, "CalvoTiaPipe", 100);
								strParingStatus = "Connected";
								Console.WriteLine("Now Connected....");
								ErrorLog("Now Connected....");
							}
						}
						else
						{
							// An empty SSID means no interface is connected, and the disconnect is
							// reported only once, on the transition.
							if (String.Compare(strParingStatus, "Connected") == 0)
							{
								string strEvt = "{command_id:'abc12345',command:'update-smartparing',parameters:{'paringStatus':'disconnect','message':''}}";
								_pipeClient.SendAndGet(strEvt, "CalvoTiaPipe", 100);
								strParingStatus = "Disconnected";
								Console.WriteLine("Now Disconnected....");
								ErrorLog("Now Disconnected....");
							}
						}
					}

					if (string.Compare(strConfigAutoParing, "enable") == 0)
                    {
						// Auto-pairing counts only ticks where the configured SSID is not
						// connected. With a limit of 10, the 11th such tick copies the config set
						// into the target and moves to state 2.
						if (string.Compare(strCurrentConnectSSID, strConfigSSID) != 0)
						{
							nAutoParingCount++;
							if (nAutoParingCount > nAutoParingInterval)
							{
								Console.WriteLine(string.Format("Try to Auto Paring.. ssid:{0}", strConfigSSID));
								ErrorLog(string.Format("Try to Auto Paring.. ssid:{0}", strConfigSSID));
								strAutoParing = strConfigAutoParing;
								strPared = strConfigPared;
								strSSID = strConfigSSID;
								strKey = strConfigKey;
								strXmlProfile = strConfigXmlProfile;
								InitState = 2;
							}
						}
					}
				}
			}
			else if (InitState == 2)
			{
				Console.WriteLine("Start...");
				// Resetting here restarts the auto-pairing count after every attempt, whether it
				// succeeds or fails.
				nAutoParingCount = 0;
				if (ConnectToAP())
                {
					Console.WriteLine(string.Format("Connected OK {0}", strSSID));
					// On success the target becomes the new config and is persisted, even when it
					// came from a remote command. A connected event with the new config follows.
					strPared = "yes";
						strConfigAutoParing = strAutoParing;
						strConfigPared = strPared;
						strConfigSSID = strSSID;
						strConfigKey = strKey;
						strConfigXmlProfile = strXmlProfile;
					WriteParingConfigFile();

						string strMsg = string.Format("{0} is connected", strConfigSSID);
						string strEvt = string.Format("{{command_id:'abc12345',command:'update-smartparing',parameters:{{'paringStatus':'connected','message':{0},'paringConfig':{{'autoParing':'{1}','pared':'yes','ssid':{2},'key':{3},'xml':''}}}}}}", JsonConvert.ToString(strMsg, '\''), strConfigAutoParing, JsonConvert.ToString(strConfigSSID, '\''), JsonConvert.ToString(strConfigKey, '\''));
						_pipeClient.SendAndGet(strEvt, "CalvoTiaPipe", 100);
						strParingStatus = "Connected";
				}
				else {
					string strMsg = "Can not connected!!!";
					// On failure, only autoParing is persisted, and only if a config file exists
					// and the value differs. The other remote values are dropped, so auto-pairing
					// keeps retrying the stored SSID.
					if ((bGotConfigFile == true) &&
						(strConfigAutoParing != strAutoParing))
                    {
						//Update Config First For AutoParing
						strConfigAutoParing = strAutoParing;
						WriteParingConfigFile();
						Console.WriteLine(string.Format("Update Config First for auto paring........now set to {0}", strConfigAutoParing));
						ErrorLog(string.Format("Update Config First for auto paring........now set to {0}", strConfigAutoParing));
                    }
					string strEvt = string.Format("{{command_id:'abc12345',command:'update-smartparing',parameters:{{'paringStatus':'disconnect','message':'{0}'}}}}", strMsg);
					_pipeClient.SendAndGet(strEvt, "CalvoTiaPipe", 100);
					strParingStatus = "Disconnected";
				}
				// Every attempt returns to monitoring, so state 2 runs for exactly one tick.
				InitState = 1;
			}
			else if (InitState == 3)
			{
				Console.WriteLine("Connecting...");
			}
			else
			{

			}

			_TimersTimer.Start();
		}
		static void Main(string[] args)
		{
			ErrorLog(string.Format("CaldeLin Program Start....."));
			// Both checks are case-sensitive substring matches on the account name, so "NT
			// AUTHORITY\SYSTEM" matches the first. While bAllowRunByUserAccount is true, the exit
			// branch below is not taken for any account.
			if (WindowsIdentity.GetCurrent().Name.IndexOf("SYSTEM") >= 0) {
				bLaunchBySystemAccount = true;
			}
			if (WindowsIdentity.GetCurrent().Name.IndexOf("Sys") >= 0)
			{
				bLaunchBySystemAccount = true;
			}
			ErrorLog(string.Format("Run by {0} account", WindowsIdentity.GetCurrent().Name));
			if ((bLaunchBySystemAccount == false) &&
				(bAllowRunByUserAccount == false))
			{
				ErrorLog(string.Format("CaldeLin Program Exit, Current not support launch by user account !!!!!!!! PID={0}", System.Diagnostics.Process.GetCurrentProcess().Id));
				return;
			}

			System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.High;
			if (InitWlanClient() != true)
			{
				Console.WriteLine(string.Format("InitWlanClient Error!!!"));
				ErrorLog(string.Format("InitWlanClient Error!!!"));
				return;
			}
			strCurrentConnectSSID = CurrentConnectedSSID();
			ErrorLog(string.Format("Current connected ssid:{0}", strCurrentConnectSSID));
			Console.WriteLine(string.Format("Current connected ssid:{0}", strCurrentConnectSSID));
			if (strCurrentConnectSSID.Length > 0)
				strCurrentConnectState = "Connected";
			// Monitoring is the default. It is raised to 2 below so that the first tick connects
			// when auto-pairing is enabled and the configured SSID is not already connected.
			InitState = 1;
			if (GetParingConfigFile() == true)
			{
				Console.WriteLine(string.Format("GetParingConfigFile"));
				ErrorLog(string.Format("GetParingConfigFile"));
				strAutoParing = strConfigAutoParing;
				strPared = strConfigPared;
				strSSID = strConfigSSID;
				strKey = strConfigKey;
				strXmlProfile = strConfigXmlProfile;
				ErrorLog(string.Format("SSID:{0}", strConfigSSID));
				if(string.Compare(strAutoParing, "enable") == 0)
                {
					Console.WriteLine(string.Format("Auto Paring Enable"));
					ErrorLog(string.Format("Auto Paring Enable"));
					//Already Connected?
					if (string.Compare(strCurrentConnectSSID, strSSID) != 0)
                    {
						InitState = 2;
                    }

				}
                else
                {
					Console.WriteLine(string.Format("Auto Paring Disable"));
					ErrorLog(string.Format("Auto Paring Disable"));
				}
				// Sets the starting status so the first state-1 tick reports only real changes.
				if (string.Compare(strCurrentConnectSSID, strConfigSSID) == 0)
					strParingStatus = "Connected";
				else
					strParingStatus = "Disconnected";
			}
			else
            {
				Console.WriteLine(string.Format("Not ConfigFile"));
				ErrorLog(string.Format("Not ConfigFile"));
				strParingStatus = "Disconnected";
			}
			// Both pipes are created before the timer starts because the timer callback sends
			// events through _pipeClient.
			InitServerNamePipe();
			InitClientNamePipe();
			
			// run every 1000 ms
			_TimersTimer = new System.Timers.Timer();
			_TimersTimer.Interval = 1000;
			_TimersTimer.Elapsed += new ElapsedEventHandler(_TimersTimer_Elapsed);
			_TimersTimer.Start();
			// The main thread blocks here while the timer callbacks run on thread-pool threads.
			waitHandle.WaitOne();
			_TimersTimer.Stop();
			_TimersTimer.Close();
			DeInitServerNamePipe();
			DeInitClientNamePipe();
			ErrorLog(string.Format("CaldeLin Program Exit!!!!!!!!"));
			return;
		}
	}
}
